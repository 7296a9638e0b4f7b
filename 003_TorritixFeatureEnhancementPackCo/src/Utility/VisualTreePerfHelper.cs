using System.Windows;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility
{
    /// <summary>
    /// Prepares pages for a TransitionPresenter: a page not yet in the visual tree is laid out at
    /// the presenter's size first, so its transition starts from a finished layout.
    /// </summary>
    public class VisualTreePerfHelper
    {
        private readonly TransitionPresenter.TransitionPresenter _presenter;

        public VisualTreePerfHelper(TransitionPresenter.TransitionPresenter presenter)
        {
            _presenter = presenter;
        }

        /// <summary>
        /// Returns the element itself, ready to be the presenter's Content.
        /// </summary>
        public object CacheVisual(FrameworkElement element)
        {
            if (element.Parent == null)
            {
                element.Measure(_presenter.RenderSize);
                element.Arrange(new Rect(_presenter.RenderSize));
            }
            return element;
        }
    }
}
