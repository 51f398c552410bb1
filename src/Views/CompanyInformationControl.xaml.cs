/*
 * Code-behind for a panel whose buttons open links and whose back button switches the main view
 * from this panel to settings.
 */
using GalaSoft.MvvmLight.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace DJDesk.Views
{
    public partial class CompanyInformationControl : UserControl
    {
        public static CompanyInformationControl Instance { get; private set; } = new CompanyInformationControl();
        public CompanyInformationControl()
        {
            InitializeComponent();
        }
        private void Link_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                // Joins Tag and Content into one target string; a null part becomes empty.
                // LinkHandler's bool result is ignored here.
                SimpleIoc.Default.GetInstance<Help.LinkHandler>().Link(string.Format("{0}{1}", button.Tag, button.Content));
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.MoreControlVis = Visibility.Collapsed;
            App.Locator.Main.SetControlVis = Visibility.Visible;
        }
    }
}
