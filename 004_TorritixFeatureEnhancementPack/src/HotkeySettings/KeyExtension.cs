/*
 * A XAML markup extension that turns a key string and action text, given positionally or as named
 * properties, into a new Hotkey.
 */
using System;
using System.Windows.Markup;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    public class KeyExtension : MarkupExtension
    {
        public string Value { get; set; }

        public string Action { get; set; }

        public KeyExtension()
            : base()
        { }

        public KeyExtension(string value)
        {
            this.Value = value;
        }

        public KeyExtension(string value, string action)
        {
            this.Value = value;
            this.Action = action;
        }

        /// <summary>
        /// ActionData is not set and keeps its empty default; an unset Value or Action is passed on
        /// as null.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Hotkey()
            {
                Key = this.Value,
                ActionText = this.Action
            };
        }
    }
}
