using DJDesk.ViewModel;
using System.Windows;

namespace DJDesk
{
    /// <summary>
    /// Started by SingleInstanceAppWrapper; its resources hold the one ViewModelLocator and the
    /// SettingHandler that SettingHandler.Instance reads.
    /// </summary>
    public partial class App : Application
    {
        public static ViewModelLocator Locator
        {
            get { return (ViewModelLocator)Current.Resources["Locator"]; }
        }
    }
}
