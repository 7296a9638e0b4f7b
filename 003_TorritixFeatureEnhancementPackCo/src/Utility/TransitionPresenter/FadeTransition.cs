using System;
using System.Windows;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter
{
    /// <summary>
    /// Fades the new content in over the old one.
    /// </summary>
    public class FadeTransition : Transition
    {
        internal override void Begin(Size size, UIElement oldContent, UIElement newContent, Action completed)
        {
            Animate(newContent, UIElement.OpacityProperty, 0, 1, null);
            Animate(oldContent, UIElement.OpacityProperty, 1, 0, completed);
        }
    }
}
