using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Shows a content over a dimmed layer in the host panel, until Close.
    /// </summary>
    public class PopupDialog
    {
        private readonly UIElementCollection _host;
        private readonly Grid _layer = new Grid() { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };

        public PopupDialog(IPopupDialogContent content, UIElementCollection host)
        {
            _host = host;
            _layer.Children.Add((UIElement)content);
        }

        public void Show()
        {
            if (!_host.Contains(_layer))
                _host.Add(_layer);
        }

        public void Close()
        {
            _host.Remove(_layer);
        }
    }
}
