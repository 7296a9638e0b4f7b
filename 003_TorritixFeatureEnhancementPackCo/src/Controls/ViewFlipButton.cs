using System.Windows;
using System.Windows.Controls.Primitives;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Toggle between the basic and the advanced view: unchecked it offers the advanced view
    /// (AdvancedLabelText), checked it offers the way back (HomeLabelText).
    /// </summary>
    public class ViewFlipButton : ToggleButton
    {
        public static readonly DependencyProperty AdvancedLabelTextProperty =
            DependencyProperty.Register("AdvancedLabelText", typeof(string), typeof(ViewFlipButton),
            new FrameworkPropertyMetadata(null, (d, e) => ((ViewFlipButton)d).UpdateLabel()));

        public static readonly DependencyProperty HomeLabelTextProperty =
            DependencyProperty.Register("HomeLabelText", typeof(string), typeof(ViewFlipButton),
            new FrameworkPropertyMetadata(null, (d, e) => ((ViewFlipButton)d).UpdateLabel()));

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            UpdateLabel();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            Content = GetValue(IsChecked == true ? HomeLabelTextProperty : AdvancedLabelTextProperty);
        }
    }
}
