using System.Windows;
using System.Windows.Controls;

namespace DJDesk.Controls
{
    /// <summary>
    /// Interaction logic for FlatSlider.xaml
    /// </summary>
    public partial class FlatSlider : UserControl
    {
        /// <summary>
        /// Builds the element tree declared in FlatSlider.xaml.
        /// </summary>
        public FlatSlider()
        {
            InitializeComponent();
        }
    }
}
