/*
 * A WPF user control that draws a status lamp, exposing a Color and a Size dependency property.
 * Whenever Size changes, a static callback forces the size to be square and scales the lamp's
 * named emmit, rim and diffuse elements from its width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Controls
{
    /// <summary>
    /// Interaction logic for StatusLamp.xaml
    /// </summary>
    public partial class StatusLamp : UserControl
    {

        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(StatusLamp),
            new FrameworkPropertyMetadata(Colors.Azure, FrameworkPropertyMetadataOptions.AffectsRender));

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// Defaults to 10 by 10; each change runs LampSizeChanged, which may write a corrected
        /// value back.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(Size), typeof(StatusLamp),
            new FrameworkPropertyMetadata(new Size(10,10), FrameworkPropertyMetadataOptions.AffectsRender,new PropertyChangedCallback(LampSizeChanged)));

        /// <summary>
        /// Shrinks the larger side to match the smaller, so a requested 20 by 30 becomes 20 by 20.
        /// </summary>
        private static void LampSizeChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
        {
            StatusLamp owner = instance as StatusLamp;
            if (owner != null)
            {

                Size newSize = (Size)args.NewValue;
                // force the lamp size to be the same thingy.
                if (newSize.Height != newSize.Width)
                {
                    if (newSize.Width < newSize.Height)
                    {
                        newSize.Height = newSize.Width;
                    }
                    else
                    {
                        newSize.Width = newSize.Height;
                    }
                    // Writing the square size back re-enters this callback, which applies the
                    // element sizes. The outer call then repeats them with the same values.
                    owner.Size = newSize;
                }

                // now we need to resize the image, make sure we resize all the
                // needed bits.
                owner.emmit.BlurRadius = newSize.Width;
                // With a width of 20, the rim is 2 thick, the diffuse blur is 10 and the emmit
                // blur is 20.
                owner.rim.StrokeThickness = newSize.Width/10;
                owner.diffuse.BlurRadius = newSize.Width/2; // background has a smaller blur.


            }
        }

        public Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        public StatusLamp()
        {
            InitializeComponent();
        }
    }
}
