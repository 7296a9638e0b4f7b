/*
 * A collapsible WPF section with a text header, a body element, a status style and a status
 * tooltip. Setting IsExpanded starts one of two storyboards looked up by key in the control's
 * resources, then raises a bubbling IsExpandedChanged routed event. Setting IsExpandable fades the
 * header element's opacity to 1 or 0, or sets it at once before the control is loaded, then raises
 * IsExpandableChanged. The static Add/Remove methods attach handlers for these events to any
 * UIElement, so ancestors can listen for changes that bubble up from items inside them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Views
{
    /// <summary>
    /// Interaction logic for AccordianItem.xaml
    /// </summary>
    public partial class AccordianItem : UserControl
    {
        public AccordianItem()
        {
            // This builds the XAML tree and its named elements, including header, which the
            // IsExpandable callback uses.
            InitializeComponent();
            // A transparent brush, unlike a null background, lets the control's empty areas
            // receive mouse hit testing.
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// IsExpanded
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(AccordianItem),
                                                                                                    new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsExpandedChanged)));

        /// <summary>
        /// This defaults to false. WPF does not call the change callback for a default value, so no
        /// storyboard runs at construction.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value really changes, so setting the same value twice plays
        /// nothing and raises no event.
        /// </summary>
        private static void OnIsExpandedChanged(DependencyObject value, DependencyPropertyChangedEventArgs args)
        {
            AccordianItem item = value as AccordianItem;

            if (item != null)
            {
                bool expanded = (bool)args.NewValue;

                Storyboard s = null;

                // The new value picks the storyboard: true plays "ContentIsExpanded" and false
                // plays "ContentIsCollapsed".
                if (expanded)
                {
                    s = item.FindResource("ContentIsExpanded") as Storyboard;
                }
                else
                {
                    s = item.FindResource("ContentIsCollapsed") as Storyboard;
                }

                // A zero BeginTime makes the storyboard start at once.
                s.BeginTime = TimeSpan.Zero;

                // BeginStoryboard uses SnapshotAndReplace by default, so a collapse started during
                // an expand continues from the current animated values.
                item.BeginStoryboard(s);

                // The event is raised right after the storyboard starts, so handlers see the new
                // IsExpanded while the animation is still running.
                RoutedEventArgs eventArgs = new RoutedEventArgs(IsExpandedChangedEvent, item);
                item.RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// IsExpandable
        /// </summary>
        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register("IsExpandable", typeof(bool), typeof(AccordianItem),
                                                                                                    new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsExpandableChanged)));

        public bool IsExpandable
        {
            get { return (bool)GetValue(IsExpandableProperty); }
            set { SetValue(IsExpandableProperty, value); }
        }

        private static void OnIsExpandableChanged(DependencyObject value, DependencyPropertyChangedEventArgs args)
        {
            AccordianItem item = value as AccordianItem;

            if (item != null)
            {
                // The opacity target follows the flag: true gives 1 and false gives 0. A header at
                // 0 opacity still takes up layout space.
                double dDest = 0;

                if ((bool)args.NewValue == true)
                {
                    dDest = 1;
                }

                // Before the control is loaded, the opacity is set directly, so the first render
                // shows the final state without a fade. After loading, the change fades over 300
                // ms.
                if (item.IsLoaded)
                {
                    DoubleAnimation animation = new DoubleAnimation(dDest, new Duration(TimeSpan.FromMilliseconds(300)));
                    item.header.BeginAnimation(UIElement.OpacityProperty, animation);
                }
                else
                {
                    item.header.Opacity = dDest;
                }
            }

            // Both branches reach this point, so the event is raised whether or not the control is
            // loaded.
            RoutedEventArgs eventArgs = new RoutedEventArgs(IsExpandableChangedEvent, item);
            item.RaiseEvent(eventArgs);
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(AccordianItem),
                                                                                                    new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// The header text defaults to an empty string rather than null.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty BodyContentProperty = DependencyProperty.Register("BodyContent", typeof(FrameworkElement), typeof(AccordianItem),
                                                                                                    new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The body element defaults to null.
        /// </summary>
        public FrameworkElement BodyContent
        {
            get { return (FrameworkElement)GetValue(BodyContentProperty); }
            set { SetValue(BodyContentProperty, value); }
        }

        public static readonly DependencyProperty StatusStyleProperty = DependencyProperty.Register("StatusStyle", typeof(Style), typeof(AccordianItem),
                                                                                                    new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The property is registered with AffectsRender, so assigning a new style makes WPF render
        /// the control again.
        /// </summary>
        public Style StatusStyle
        {
            get { return (Style)GetValue(StatusStyleProperty); }
            set { SetValue(StatusStyleProperty, value); }
        }

        public static readonly DependencyProperty StatusToolTipProperty = DependencyProperty.Register("StatusToolTip", typeof(string), typeof(AccordianItem), new FrameworkPropertyMetadata(string.Empty));

        public string StatusToolTip
        {
            get { return (string)GetValue(StatusToolTipProperty); }
            set { SetValue(StatusToolTipProperty, value); }
        }

        public static readonly RoutedEvent IsExpandedChangedEvent = EventManager.RegisterRoutedEvent("IsExpandedChanged", RoutingStrategy.Bubble,
                                                                                                    typeof(RoutedEventHandler), typeof(AccordianItem));
        /// <summary>
        /// This CLR event forwards to the routed event, so handlers added in code or XAML join the
        /// same bubbling route.
        /// </summary>
        public event RoutedEventHandler IsExpandedChanged
        {
            add { AddHandler(IsExpandedChangedEvent, value); }
            remove { RemoveHandler(IsExpandedChangedEvent, value); }
        }

        /// <summary>
        /// If d is not a UIElement, nothing is attached and no error is reported.
        /// </summary>
        public static void AddIsExpandedChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                element.AddHandler(IsExpandedChangedEvent, handler);
            }
        }

        /// <summary>
        /// As with adding, a non-UIElement d is ignored.
        /// </summary>
        public static void RemoveIsExpandedChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                element.RemoveHandler(IsExpandedChangedEvent, handler);
            }
        }

        public static readonly RoutedEvent IsExpandableChangedEvent = EventManager.RegisterRoutedEvent("IsExpandableChanged", RoutingStrategy.Bubble,
                                                                                                    typeof(RoutedEventHandler), typeof(AccordianItem));
        /// <summary>
        /// Like IsExpandedChanged, this wrapper forwards to the bubbling IsExpandableChanged routed
        /// event.
        /// </summary>
        public event RoutedEventHandler IsExpandableChanged
        {
            add { AddHandler(IsExpandableChangedEvent, value); }
            remove { RemoveHandler(IsExpandableChangedEvent, value); }
        }

        /// <summary>
        /// If d is not a UIElement, the handler is not attached.
        /// </summary>
        public static void AddIsExpandableChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                element.AddHandler(IsExpandableChangedEvent, handler);
            }
        }

        /// <summary>
        /// If d is not a UIElement, this does nothing.
        /// </summary>
        public static void RemoveIsExpandableChangedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            UIElement element = d as UIElement;
            if (element != null)
            {
                element.RemoveHandler(IsExpandableChangedEvent, handler);
            }
        }
    }
}
