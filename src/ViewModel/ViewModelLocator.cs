using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace DJDesk.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.mvvmlight.net
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // GetInstance resolves through SimpleIoc, so the types must be registered here before
            // any binding reads these properties.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<DJControlPanelViewModel>();
            SimpleIoc.Default.Register<Help.LinkHandler>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// SimpleIoc hands back the same registered instance on every read, so all bindings share
        /// one deck state.
        /// </summary>
        public DJControlPanelViewModel DJControlPanel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DJControlPanelViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
