/*
 * Shrinks overflowing text by swapping in fallback styles. Each time the rendered width exceeds
 * MaxWidth, OnRenderSizeChanged applies the next of SecondStyle, ThirdStyle and FourthStyle, and
 * three one-way flags record how far it has got.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Controls
{
    public class LocalizedTextBlock : TextBlock
    {
        public static readonly DependencyProperty SecondStyleProperty = DependencyProperty.Register("SecondStyle", typeof(Style), typeof(LocalizedTextBlock), null);
        public static readonly DependencyProperty ThirdStyleProperty = DependencyProperty.Register("ThirdStyle", typeof(Style), typeof(LocalizedTextBlock), null);
        public static readonly DependencyProperty FourthStyleProperty = DependencyProperty.Register("FourthStyle", typeof(Style), typeof(LocalizedTextBlock), null);

        /// <summary>
        /// The flags are set in order and never cleared, so each fallback style is tried at most
        /// once per instance, and after the third step the control stops changing its style.
        /// </summary>
        Boolean _try1 = false;
        Boolean _try2 = false;
        Boolean _try3 = false;

        public Style SecondStyle
        {
            set { SetValue(SecondStyleProperty, value); }
            get { return (Style)GetValue(SecondStyleProperty); }
        }

        public Style ThirdStyle
        {
            set { SetValue(ThirdStyleProperty, value); }
            get { return (Style)GetValue(ThirdStyleProperty); }
        }

        public Style FourthStyle
        {
            set { SetValue(FourthStyleProperty, value); }
            get { return (Style)GetValue(FourthStyleProperty); }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // MaxWidth defaults to positive infinity in WPF, so this branch only fires once
            // MaxWidth is set. Example: with MaxWidth 200, a width of 250 applies SecondStyle; a
            // later change still above 200 applies ThirdStyle, then FourthStyle.
            if ((MaxWidth != 0) && (sizeInfo.NewSize.Width > MaxWidth) && !_try3)
            {
                if (!_try1)
                {
                    _try1 = true;

                    // A missing style still uses up its step and the base handler runs instead;
                    // when a style is applied, the base handler is skipped.
                    if (SecondStyle != null)
                        Style = SecondStyle;
                    else
                        base.OnRenderSizeChanged(sizeInfo);
                }
                else if (!_try2)
                {
                    _try2 = true;

                    if (ThirdStyle != null)
                        Style = ThirdStyle;
                    else
                        base.OnRenderSizeChanged(sizeInfo);
                }
                else
                {
                    _try3 = true;

                    if (FourthStyle != null)
                        Style = FourthStyle;
                    else
                        base.OnRenderSizeChanged(sizeInfo);
                }
            }
            else
                base.OnRenderSizeChanged(sizeInfo);
        }
    }
}
