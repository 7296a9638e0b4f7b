/*
 * Draws one hotkey as a key cap and scales its text, borders and margins to the control's size.
 * The shared _size field connects the two paths: Loaded and SizeChanged store the current size
 * there, and HotkeyChanged reads it to pick the font size when a new Hotkey is assigned.
 * SizeChanged also recomputes the border thickness, corner radii and margins. The two paths use
 * slightly different font rules for special keys, so the displayed size can depend on which one
 * ran last.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    public partial class HotkeyIcon : UserControl
    {
        /// <summary>
        /// Starts at 30, so a Hotkey assigned before any Loaded or SizeChanged is scaled as if the
        /// control were 30 units.
        /// </summary>
        private double _size = 30;

        public HotkeyIcon()
        {
            InitializeComponent();
        }

        // If you change the size of this control in the .xaml file, change the this._size variable to the same value

        #region DependencyProperties

        public Hotkey Hotkey
        {
            get { return (Hotkey)GetValue(HotkeyIcon.HotkeyProperty); }
            set { this.SetValue(HotkeyIcon.HotkeyProperty, value); }
        }

        public static readonly DependencyProperty HotkeyProperty = DependencyProperty.Register("Hotkey", typeof(Hotkey),
            typeof(HotkeyIcon), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(HotkeyIcon.HotkeyChanged)));

        private static void HotkeyChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
        {
            HotkeyIcon icon = (HotkeyIcon)instance;
            Hotkey hotkey = args.NewValue as Hotkey;

            // At the default 30, Fn gets 10, other special keys 15, keys like "F10" about 8.57,
            // and plain keys 10.
            double size = icon._size;
            // Only the text is cleared; the font size and colour from the previous hotkey stay.
            if (hotkey == null)
            {
                icon.textKey.Text = string.Empty;
                return;
            }
            icon.textKey.Text = hotkey.Key;

            if (hotkey is HotkeySpecial)
            {
                KeySpecial keySpecial = ((HotkeySpecial)hotkey).Special;
                switch (keySpecial)
                {
                    case KeySpecial.Fn:
                        {
                            icon.textKey.FontSize = size / 3;
                            icon.textKey.Foreground = Brushes.Blue;
                        }
                        break;
                    default:
                        {
                            icon.textKey.FontSize = size / 2;
                            icon.textKey.Foreground = Brushes.Black;
                        }
                        break;
                }
            }
            else
            {
                double fontSize;
                // "F5" qualifies because it starts with F and has at least two characters, but a
                // lone "F" falls to size / 3.
                if (hotkey.Key.StartsWith("F", StringComparison.OrdinalIgnoreCase) && (hotkey.Key.Length >= 2))
                {
                    fontSize = size / 3.5;
                }
                else
                {
                    fontSize = size / 3;
                }
                icon.textKey.FontSize = fontSize;
                icon.textKey.Foreground = Brushes.Black;
            }
        }
        #endregion

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Averages the explicitly set Height and Width; when either is unset the average is
            // NaN, and the old _size and layout are kept.
            double size = (this.Height + this.Width) / 2;
            if (double.IsNaN(size) || (size == 0))
            {
                return;
            }

            this._size = size;
            double oneUnit = this._size / 100;
            double fontSize = this._size / 3;

            // Among special keys, only None and the arrows get size / 2, so Fn keeps size / 3
            // here.
            if (this.Hotkey is HotkeySpecial)
            {
                HotkeySpecial hotkeySpecial = (HotkeySpecial)this.Hotkey;
                switch (hotkeySpecial.Special)
                {
                    case KeySpecial.None:
                    case KeySpecial.ArrowDown:
                    case KeySpecial.ArrowRight:
                    case KeySpecial.ArrowLeft:
                    case KeySpecial.ArrowUp:
                        fontSize = this._size / 2;
                        break;
                }
            }
            else if (this.Hotkey != null && this.Hotkey.Key.StartsWith("F", StringComparison.OrdinalIgnoreCase) && (this.Hotkey.Key.Length >= 2))
            {
                // As in HotkeyChanged, names such as "F10" shrink to size / 3.5.
                fontSize = this._size / 3.5;
            }

            // Thickness is 2% of size, with a minimum of 1 below size 50; at size 60 it is 1.2,
            // giving outer radius 6 and inner radius 3.6.
            Thickness borderThickness = (oneUnit * 2) < 1 ? new Thickness(1) : new Thickness(oneUnit * 2);
            CornerRadius cornerOutside = new CornerRadius(borderThickness.Top * 5);
            CornerRadius cornerInside = new CornerRadius(borderThickness.Top * 3);

            // At thickness 1.2 this gives margins of 5, 3.4, 5 and 7.6, leaving more room at the
            // bottom than at the top.
            Thickness insideMargin = new Thickness(borderThickness.Left * 5 - 1, borderThickness.Top * 5 - (borderThickness.Top / 2)
                - 2, borderThickness.Right * 5 - 1, borderThickness.Bottom * 5 + (borderThickness.Bottom / 2) + 1);

            // Offsets the text from the inner border's top-left, to 7.4 and 4.0 at thickness 1.2.
            Thickness keyMargin = new Thickness(insideMargin.Left + (borderThickness.Left * 2)
                    , insideMargin.Top + (borderThickness.Top / 2)
                    , 0
                    , 0);

            this.borderOutside.CornerRadius = cornerOutside;
            this.borderInside.CornerRadius = cornerInside;
            this.borderOutside.BorderThickness = borderThickness;
            this.borderInside.BorderThickness = borderThickness;
            this.borderInside.Margin = insideMargin;
            this.textKey.Margin = keyMargin;
            this.textKey.FontSize = fontSize;
        }

        /// <summary>
        /// Unlike SizeChanged, a size of 0 is stored here, and none of the layout is recomputed.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            double size = (this.Height + this.Width) / 2;
            if (!double.IsNaN(size))
            {
                this._size = size;
            }
        }
    }
}
