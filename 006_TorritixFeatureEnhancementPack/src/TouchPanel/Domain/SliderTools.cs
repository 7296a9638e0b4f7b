/*
 * Defines an attached boolean, MoveToPointOnDrag, that lets a Slider follow the pointer while the
 * left button is held, by turning each drag move into a synthetic button-press event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Domain
{
    public class SliderTools : DependencyObject
    {
        public static readonly DependencyProperty MoveToPointOnDragProperty = DependencyProperty.RegisterAttached(
            "MoveToPointOnDrag",
            typeof(bool),
            typeof(SliderTools),
            new PropertyMetadata((DependencyObject obj, DependencyPropertyChangedEventArgs changeEvent) =>
                {
                    // The cast throws if the property is attached to anything other than a Slider;
                    // the handler is added only when the new value is true.
                    var slider = ( Slider )obj;
                    if ( ( bool )changeEvent.NewValue )
                        slider.MouseMove += ( object obj2, MouseEventArgs mouseEvent ) => {
                            // Each move with the button down raises PreviewMouseLeftButtonDown
                            // with the current source, so the slider handles it as a fresh click
                            // at that spot.
                            if ( mouseEvent.LeftButton == MouseButtonState.Pressed )
                                slider.RaiseEvent( new MouseButtonEventArgs( mouseEvent.MouseDevice, mouseEvent.Timestamp, MouseButton.Left )
                                {
                                    RoutedEvent = UIElement.PreviewMouseLeftButtonDownEvent,
                                    Source      = mouseEvent.Source,
                                } );
                        };
                } ) );

        public static bool GetMoveToPointOnDrag( DependencyObject obj )
        {
            return ( bool )obj.GetValue( MoveToPointOnDragProperty );
        }

        public static void SetMoveToPointOnDrag( DependencyObject obj, bool value )
        {
            obj.SetValue( MoveToPointOnDragProperty, value );
        }
    }
}
