/*
 * Switches the frame between an advanced and a standard look. Setting IsAdvanced to a new value
 * calls InvalidateAdvanced, which sets the image from the "advanced_background" or
 * "standard_background" resource and fills the control with a light or a dark solid brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Interaction logic for FrameBackground.xaml
    /// </summary>
    public partial class FrameBackground : UserControl
    {
        #region variables

        private bool isAdvanced = false;

        #endregion


        public FrameBackground()
        {
            InitializeComponent();
        }

        #region Properties

        public bool IsAdvanced
        {
            get
            {
                return isAdvanced;
            }
            set
            {
                // The field starts false and the constructor never calls InvalidateAdvanced, so
                // the standard look is applied here only when switching back from advanced; until
                // then the look comes from the XAML.
                if (value != isAdvanced)
                {
                    isAdvanced = value;
                    InvalidateAdvanced();
                }
            }
        }

        #endregion

        #region Functions

        private void InvalidateAdvanced()
        {
            if (isAdvanced)
            {
                // FindResource throws if the key cannot be found. If the resource is not a
                // BitmapImage, the "as" cast yields null and the image is cleared.
                background.Source = this.FindResource("advanced_background") as BitmapImage;
                this.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e0e0e0"));
            }
            else
            {
                background.Source = this.FindResource("standard_background") as BitmapImage;
                this.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#262626"));
            }
        }

        #endregion
    }
}
