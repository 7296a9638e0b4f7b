/*
 * Code-behind for the front page view; its constructor only loads the markup-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.SmartSettings.Views
{
    /// <summary>
    /// Interaction logic for FrontPageView.xaml
    /// </summary>
    public partial class FrontPageView : UserControl
    {
        public FrontPageView()
        {
            InitializeComponent();
        }
    }
}
