/*
 * A content control with no logic of its own; its constructor only loads the XAML definition.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Interaction logic for ContentPalette.xaml
    /// </summary>
    public partial class ContentPalette : ContentControl
    {
        public ContentPalette()
        {
            InitializeComponent();
        }
    }
}
