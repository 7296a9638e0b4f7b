using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Utility.TransitionPresenter
{
    /// <summary>
    /// Shows its Content; a new Content replaces the old one through Transition, or at once when
    /// there is no transition, IsTransitionEnabled is false or nothing was shown before.
    /// </summary>
    public class TransitionPresenter : Decorator
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(TransitionPresenter),
            new FrameworkPropertyMetadata(null, (d, e) => ((TransitionPresenter)d).Swap(e.NewValue)));

        private readonly Grid _host = new Grid() { ClipToBounds = true };
        private Border _current = new Border();

        public TransitionPresenter()
        {
            _host.Children.Add(_current);
            Child = _host;
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public Transition Transition { get; set; }

        public bool IsTransitionEnabled { get; set; } = true;

        private void Swap(object content)
        {
            Border old = _current;
            // A transition still running is cut short, so its pages are free to be shown again.
            foreach (Border leaving in _host.Children.OfType<Border>().Where(b => b != old).ToList())
            {
                leaving.Child = null;
                _host.Children.Remove(leaving);
            }

            UIElement element = content as UIElement ?? (content == null ? null : new ContentPresenter() { Content = content });
            if (Transition == null || !IsTransitionEnabled || old.Child == null)
            {
                old.Child = element;
                return;
            }

            _current = new Border() { Child = element };
            _host.Children.Add(_current);
            Transition.Begin(_host.RenderSize, old, _current, () =>
            {
                old.Child = null;
                _host.Children.Remove(old);
            });
        }
    }
}
