/*
 * A WPF dependency object holding a hotkey's key text, action data and action text, each backed by
 * a registered dependency property defaulting to an empty string so it can be bound or styled.
 * Clone gives an independent copy and is virtual so subclasses can keep their own type.
 */
using System.Windows;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    /// <summary>
    /// Represents a hotkey.
    /// </summary>
    public class Hotkey : DependencyObject
    {
        /// <summary>
        /// Registered under the CLR property's name so bindings and XAML resolve to it; the empty
        /// default means an unset key reads as an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(string), typeof(Hotkey),
                                                                                                new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ActionDataProperty = DependencyProperty.Register("ActionData", typeof(string), typeof(Hotkey),
                                                                                                    new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ActionTextProperty = DependencyProperty.Register("ActionText", typeof(string), typeof(Hotkey),
                                                                                                    new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Specify the string for the key combination that this hotkey is triggered by.
        /// This is useful for keyboards that use generic hotkeys for special function keys.
        /// </summary>
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public string ActionData
        {
            get { return (string)GetValue(ActionDataProperty); }
            set { SetValue(ActionDataProperty, value); }
        }

        public string ActionText
        {
            get { return (string)GetValue(ActionTextProperty); }
            set { SetValue(ActionTextProperty, value); }
        }

        /// <summary>
        /// Reads each effective value and sets it locally on the new instance, so a bound value is
        /// copied as its current snapshot rather than as the binding.
        /// </summary>
        public virtual Hotkey Clone()
        {
            return new Hotkey()
            {
                Key = this.Key,
                ActionData = this.ActionData,
                ActionText = this.ActionText
            };
        }
    }
}
