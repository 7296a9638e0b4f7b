using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.Animation
{
    /// <summary>
    /// Small timing and animation helpers for the UI thread.
    /// </summary>
    public static class AnimationHelper
    {
        public static void Delay(TimeSpan time, Action delayedAction)
        {
            Delay(time, DispatcherPriority.Normal, delayedAction);
        }

        /// <summary>
        /// Runs the action once on this thread's dispatcher after the time has passed, at the
        /// given priority.
        /// </summary>
        public static void Delay(TimeSpan time, DispatcherPriority priority, Action delayedAction)
        {
            DispatcherTimer timer = new DispatcherTimer(priority) { Interval = time };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                delayedAction();
            };
            timer.Start();
        }

        /// <summary>
        /// Fades the element to transparent in 300 ms; it stays in place, so callers remove it.
        /// </summary>
        public static void FadeOut(UIElement element)
        {
            element.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(300))));
        }
    }
}
