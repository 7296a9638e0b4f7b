/*
 * A text block that steps through up to three fallback styles when its rendered size goes past
 * MaxWidth or MaxHeight. Each size change that overflows uses up the next step, SecondStyle,
 * ThirdStyle and then FourthStyle, and sets a flag so that no step runs twice. Applying a style
 * causes a new layout pass, which can raise another size change and so move on to the next step.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    public class LocalizedTextBlock : TextBlock
    {
        #region Properties

        /// <summary>
        /// The default is null; a null style still uses up its step, as OnRenderSizeChanged shows.
        /// </summary>
        public static readonly DependencyProperty SecondStyleProperty =
            DependencyProperty.Register("SecondStyle", typeof(Style), typeof(LocalizedTextBlock), null);

        public Style SecondStyle
        {
            get
            {
                return (Style)GetValue(SecondStyleProperty);
            }
            set
            {
                SetValue(SecondStyleProperty, value);
            }
        }

        public static readonly DependencyProperty ThirdStyleProperty =
            DependencyProperty.Register("ThirdStyle", typeof(Style), typeof(LocalizedTextBlock), null);

        public Style ThirdStyle
        {
            get
            {
                return (Style)GetValue(ThirdStyleProperty);
            }
            set
            {
                SetValue(ThirdStyleProperty, value);
            }
        }

        public static readonly DependencyProperty FourthStyleProperty =
            DependencyProperty.Register("FourthStyle", typeof(Style), typeof(LocalizedTextBlock), null);

        public Style FourthStyle
        {
            get
            {
                return (Style)GetValue(FourthStyleProperty);
            }
            set
            {
                SetValue(FourthStyleProperty, value);
            }
        }

        /// <summary>
        /// These flags mark the steps already used. They are never reset, so after the third step
        /// the control keeps its last style even if it later fits again.
        /// </summary>
        private bool _try2nd = false;
        private bool _try3rd = false;
        private bool _try4th = false;

        #endregion

        #region Functions

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // For example, with MaxWidth 100 and a new width of 120, the first overflow sets
            // _try2nd and applies SecondStyle. A limit of 0 counts as no limit, and the WPF
            // default of infinity can never be exceeded.
            if (((MaxWidth != 0 && sizeInfo.NewSize.Width > MaxWidth) ||
                (MaxHeight != 0 && sizeInfo.NewSize.Height > MaxHeight)) &&
                !_try4th)
            {
                if (!_try2nd)
                {
                    _try2nd = true;
                    if (SecondStyle != null)
                    {
                        // When a style is applied, the base handler is skipped for this size
                        // change.
                        Style = SecondStyle;
                    }
                    else
                    {
                        // Even without a style the step stays marked, so the next overflow moves
                        // on to ThirdStyle.
                        base.OnRenderSizeChanged(sizeInfo);
                    }
                }
                else if (!_try3rd)
                {
                    _try3rd = true;
                    if (ThirdStyle != null)
                    {
                        Style = ThirdStyle;
                    }
                    else
                    {
                        base.OnRenderSizeChanged(sizeInfo);
                    }
                }
                else
                {
                    // Once this flag is set, the outer condition is false, so every later size
                    // change goes straight to the base handler.
                    _try4th = true;
                    if (FourthStyle != null)
                    {
                        Style = FourthStyle;
                    }
                    else
                    {
                        base.OnRenderSizeChanged(sizeInfo);
                    }
                }
            }
            else
            {
                base.OnRenderSizeChanged(sizeInfo);
            }
        }

        #endregion
    }
}
