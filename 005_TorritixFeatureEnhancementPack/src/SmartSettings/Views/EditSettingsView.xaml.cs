/*
 * Code-behind for the settings edit view; its constructor only loads the markup-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Views
{
    /// <summary>
    /// Interaction logic for EditSettingsView.xaml
    /// </summary>
    public partial class EditSettingsView : UserControl
    {
        public EditSettingsView()
        {
            InitializeComponent();
        }
    }
}
