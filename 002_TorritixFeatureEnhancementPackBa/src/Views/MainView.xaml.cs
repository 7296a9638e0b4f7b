using System.Windows;
using System.Windows.Controls;
using Torritix.FeatureEnhancementPack.BatteryInformation.ViewModels;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            DataContext = new MainViewModel();
        }

        /// <summary>
        /// A click on a battery's header expands or collapses its details.
        /// </summary>
        private void AccordianItem_Click(object sender, RoutedEventArgs e)
        {
            AccordianItem item = (AccordianItem)sender;
            if (e.OriginalSource == item.header)
            {
                item.IsExpanded = !item.IsExpanded;
            }
        }
    }
}
