using System;
using System.Windows;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter
{
    /// <summary>
    /// Turns the contents like the faces of a cube: Up folds the old content away to the top
    /// while the new one unfolds from the bottom; Down, Left and Right go the matching ways.
    /// </summary>
    public class RotateTransition : Transition
    {
        public RotateDirection Direction { get; set; }

        internal override void Begin(Size size, UIElement oldContent, UIElement newContent, Action completed)
        {
            bool vertical = Direction == RotateDirection.Up || Direction == RotateDirection.Down;
            double edge = Direction == RotateDirection.Up || Direction == RotateDirection.Left ? 0 : 1;
            Point oldOrigin = vertical ? new Point(0.5, edge) : new Point(edge, 0.5);
            Fold(newContent, new Point(1 - oldOrigin.X, 1 - oldOrigin.Y), vertical, 0, 1, null);
            Fold(oldContent, oldOrigin, vertical, 1, 0, completed);
        }

        private void Fold(UIElement element, Point origin, bool vertical, double from, double to, Action completed)
        {
            ScaleTransform transform = new ScaleTransform();
            element.RenderTransformOrigin = origin;
            element.RenderTransform = transform;
            Animate(transform, vertical ? ScaleTransform.ScaleYProperty : ScaleTransform.ScaleXProperty, from, to, completed);
        }
    }
}
