/*
 * Hands startup to the Visual Basic application base in single-instance mode. The first process
 * creates and runs the WPF App on this thread. Later launches are routed to OnStartupNextInstance,
 * which restores and activates the existing main window.
 */
using DJDesk.Help;
using System.Windows;
using MessageBox = HandyControl.Controls.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace DJDesk
{
    public class Program
    {
        [System.STAThread]
        public static void Main(string[] args)
        {
            var application = new SingleInstanceAppWrapper();
            application.Run(args);
        }
    }
    class SingleInstanceAppWrapper : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        private App app;

        public SingleInstanceAppWrapper()
        {
            this.IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            app = new App();

            app.InitializeComponent();
            // Run blocks until the WPF application exits. Returning false afterwards stops the
            // base class from starting its own Windows Forms message loop.
            app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            // app is null until OnStartup has created it, so an early second launch is ignored.
            if (app != null)
            {
                app.MainWindow.Show();
                app.MainWindow.WindowState = WindowState.Normal;
                app.MainWindow.Activate();
            }
        }
    }
}
