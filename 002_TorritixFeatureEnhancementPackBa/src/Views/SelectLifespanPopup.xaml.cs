using System.Windows;
using System.Windows.Controls;
using Torritix.FeatureEnhancementPack.Common.Framework.Controls;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Views
{
    /// <summary>
    /// Popup to choose a battery's charge mode, with start and stop for the custom mode.
    /// </summary>
    public partial class SelectLifespanPopup : UserControl, IPopupDialogContent
    {
        public SelectLifespanPopup()
        {
            InitializeComponent();
        }

        public PopupDialog Popup { get; set; }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Popup.Close();
        }
    }
}
