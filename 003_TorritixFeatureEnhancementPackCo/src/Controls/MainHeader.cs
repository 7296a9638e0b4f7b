using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Torritix.FeatureEnhancementPack.Common.Framework.Controls
{
    /// <summary>
    /// Title bar of a borderless window: its help, minimize and close buttons and a press on the
    /// bar itself raise events that bubble up to the window.
    /// </summary>
    public class MainHeader : UserControl
    {
        public static readonly RoutedEvent CloseClickEvent = Register("CloseClick");
        public static readonly RoutedEvent HelpClickEvent = Register("HelpClick");
        public static readonly RoutedEvent MinimizeClickEvent = Register("MinimizeClick");
        public static readonly RoutedEvent DragMoveEvent = Register("DragMove");

        private bool _aeroStyle = true;

        public MainHeader()
        {
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(NewButton("?", HelpClickEvent));
            buttons.Children.Add(NewButton("_", MinimizeClickEvent));
            buttons.Children.Add(NewButton("X", CloseClickEvent));
            Content = buttons;
            Background = Brushes.Transparent;
            MouseLeftButtonDown += (sender, e) => RaiseEvent(new RoutedEventArgs(DragMoveEvent, this));
        }

        public event RoutedEventHandler CloseClick
        {
            add { AddHandler(CloseClickEvent, value); }
            remove { RemoveHandler(CloseClickEvent, value); }
        }

        public event RoutedEventHandler HelpClick
        {
            add { AddHandler(HelpClickEvent, value); }
            remove { RemoveHandler(HelpClickEvent, value); }
        }

        public event RoutedEventHandler MinimizeClick
        {
            add { AddHandler(MinimizeClickEvent, value); }
            remove { RemoveHandler(MinimizeClickEvent, value); }
        }

        public event RoutedEventHandler DragMove
        {
            add { AddHandler(DragMoveEvent, value); }
            remove { RemoveHandler(DragMoveEvent, value); }
        }

        /// <summary>
        /// True (the default) lets the glass show through the bar; false paints it in the
        /// caption colour of the classic theme.
        /// </summary>
        public bool AeroStyle
        {
            get { return _aeroStyle; }
            set
            {
                _aeroStyle = value;
                Background = value ? Brushes.Transparent : SystemColors.ActiveCaptionBrush;
            }
        }

        private static RoutedEvent Register(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainHeader));
        }

        private Button NewButton(string text, RoutedEvent clickEvent)
        {
            Button button = new Button() { Content = text, Width = 24, Margin = new Thickness(2) };
            button.Click += (sender, e) => RaiseEvent(new RoutedEventArgs(clickEvent, this));
            return button;
        }
    }
}
