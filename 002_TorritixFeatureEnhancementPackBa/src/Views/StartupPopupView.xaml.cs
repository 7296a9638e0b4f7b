using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Views
{
    /// <summary>
    /// Interaction logic for StartupPopupView.xaml
    /// </summary>
    public partial class StartupPopupView : UserControl
    {
        public StartupPopupView()
        {
            InitializeComponent();
        }
    }
}
