/*
 * A hotkey whose Key text comes from a KeySpecial choice. Setting Special fires the registered
 * change callback, which maps the enum to a fixed display string, for example ArrowUp to "↑", and
 * writes it into the inherited Key. WPF runs the callback only when the value actually changes, so
 * on a new instance left at None, Key keeps its inherited empty default.
 */
using System.Windows;

namespace Torritix.FeatureEnhancementPack.HotkeySettings
{
    /// <summary>
    /// Represents a hotkey.
    /// </summary>
    public class HotkeySpecial : Hotkey
    {
        public static readonly DependencyProperty SpecialProperty = DependencyProperty.Register("Special", typeof(KeySpecial), typeof(HotkeySpecial),
                                                                                                new UIPropertyMetadata(KeySpecial.None, new PropertyChangedCallback(SpecialChanged)));

        /// <summary>
        /// Static because the metadata is shared by all instances; the cast holds since the
        /// property is registered on HotkeySpecial.
        /// </summary>
        private static void SpecialChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
        {
            HotkeySpecial specialInstance = (HotkeySpecial)instance;
            specialInstance.SetKey((KeySpecial)args.NewValue);
        }

        /// <summary>
        /// Set this property to one of the defined constants to specify which special key to modify the key hook for.
        /// </summary>
        public KeySpecial Special
        {
            get { return (KeySpecial)GetValue(SpecialProperty); }
            set { SetValue(SpecialProperty, value); }
        }

        /// <summary>
        /// A KeySpecial value without a case leaves Key as it was.
        /// </summary>
        private void SetKey(KeySpecial newKey)
        {
            switch (newKey)
            {
                case KeySpecial.None:
                    Key = string.Empty;
                    break;
                case KeySpecial.Fn:
                    Key = "Fn";
                    break;
                case KeySpecial.ArrowDown:
                    Key = "↓";
                    break;
                case KeySpecial.ArrowLeft:
                    Key = "←";
                    break;
                case KeySpecial.ArrowRight:
                    Key = "→";
                    break;
                case KeySpecial.ArrowUp:
                    Key = "↑";
                    break;
            }
        }

        /// <summary>
        /// Copies Special rather than Key, so the clone's Key is rebuilt by the change callback; a
        /// Key set directly on the original is not carried over.
        /// </summary>
        public override Hotkey Clone()
        {
            return new HotkeySpecial()
            {
                Special = this.Special,
                ActionData = this.ActionData,
                ActionText = this.ActionText
            };
        }
    }
}
