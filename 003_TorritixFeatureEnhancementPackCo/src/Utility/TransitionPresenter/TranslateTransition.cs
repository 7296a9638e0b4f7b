using System;
using System.Windows;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter
{
    /// <summary>
    /// Slides the new content in from StartPoint, in units of the presenter's size: (1,0) comes
    /// from the right, (-1,0) from the left. The old content leaves the opposite way.
    /// </summary>
    public class TranslateTransition : Transition
    {
        public Point StartPoint { get; set; }

        internal override void Begin(Size size, UIElement oldContent, UIElement newContent, Action completed)
        {
            double x = StartPoint.X * size.Width;
            double y = StartPoint.Y * size.Height;
            Move(newContent, x, y, 0, 0, null);
            Move(oldContent, 0, 0, -x, -y, completed);
        }

        private void Move(UIElement element, double fromX, double fromY, double toX, double toY, Action completed)
        {
            TranslateTransform transform = new TranslateTransform();
            element.RenderTransform = transform;
            Animate(transform, TranslateTransform.YProperty, fromY, toY, null);
            Animate(transform, TranslateTransform.XProperty, fromX, toX, completed);
        }
    }
}
