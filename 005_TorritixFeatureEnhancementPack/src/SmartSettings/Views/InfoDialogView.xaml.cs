/*
 * Code-behind for the info dialog view; its constructor only loads its markup content.
 */
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Views
{
    public partial class InfoDialogView : UserControl
    {
        public InfoDialogView()
        {
            InitializeComponent();
        }
    }
}
