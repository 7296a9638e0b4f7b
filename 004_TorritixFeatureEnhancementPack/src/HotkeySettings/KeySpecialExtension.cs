/*
 * A XAML markup extension that turns a KeySpecial choice and action text, given positionally or as
 * named properties, into a new HotkeySpecial.
 */
using System;
using System.Windows.Markup;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    public class KeySpecialExtension : MarkupExtension
    {
        public KeySpecial Value { get; set; }

        public string Action { get; set; }

        public KeySpecialExtension()
            : base()
        { }

        public KeySpecialExtension(KeySpecial value)
        {
            this.Value = value;
        }

        public KeySpecialExtension(KeySpecial value, string action)
        {
            this.Value = value;
            this.Action = action;
        }

        /// <summary>
        /// Setting Special in the initializer triggers HotkeySpecial's change callback, so the
        /// returned hotkey's Key already holds the display string for Value.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new HotkeySpecial()
            {
                Special = this.Value,
                ActionText = this.Action
            };
        }
    }
}
