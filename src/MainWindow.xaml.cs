/*
 * Menu click handlers that show or hide the settings and about panels by setting visibility
 * properties of the main view model taken from App.Locator.
 */
using System.Windows;

namespace DJDesk
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.SetControlVis = Visibility.Visible;
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.MoreControlVis = Visibility.Visible;
            // Opening the about panel also closes settings.
            App.Locator.Main.SetControlVis = Visibility.Collapsed;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.SetControlVis = Visibility.Collapsed;
        }
    }
}
