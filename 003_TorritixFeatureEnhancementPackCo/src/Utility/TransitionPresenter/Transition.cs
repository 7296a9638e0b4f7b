using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter
{
    /// <summary>
    /// Animates the change from the old content to the new one in a TransitionPresenter.
    /// </summary>
    public abstract class Transition
    {
        /// <summary>
        /// Length of the animation; Automatic (the default) lasts one second.
        /// </summary>
        public Duration Duration { get; set; }

        /// <summary>
        /// Starts the animation; completed runs when the old content may leave.
        /// </summary>
        internal abstract void Begin(Size size, UIElement oldContent, UIElement newContent, Action completed);

        protected void Animate(IAnimatable target, DependencyProperty property, double from, double to, Action completed)
        {
            DoubleAnimation animation = new DoubleAnimation(from, to, Duration);
            if (completed != null)
            {
                animation.Completed += (sender, e) => completed();
            }
            target.BeginAnimation(property, animation);
        }
    }
}
