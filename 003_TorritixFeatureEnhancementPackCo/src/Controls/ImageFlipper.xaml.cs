/*
 * A WPF user control whose visual content is defined in its XAML markup.
 */
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    public partial class ImageFlipper : UserControl
    {
        public ImageFlipper()
        {
            // Loads the XAML-defined content; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
