/*
 * Wraps a backlight resume option for a drop-down. ToString gives a localized label. Equals and
 * GetHashCode look only at the option's Value, so an item can equal another wrapper, a raw option
 * or a bare enum value.
 */
namespace Torritix.FeatureEnhancementPack.BacklightSettings
{
    public class ResumeDropDownOption
    {
        public EvvoTix.BacklightResumeOption Option;

        public override string ToString()
        {
            string text = Option.Value.ToString();

            // Only the two known values get resource text; any other value keeps the enum name set
            // above.
            switch (Option.Value)
            {
                case EvvoTix.BacklightResumeValue.ResumeHIDActivity:
                    text = Properties.Resources.ResumeHIDActivity;
                    break;
                case EvvoTix.BacklightResumeValue.ResumeOnKeyPress:
                    text = Properties.Resources.ResumeOnKeyPress;
                    break;
            }

            return text;
        }

        public override int GetHashCode()
        {
            return Option.Value.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            ResumeDropDownOption optionA = obj as ResumeDropDownOption;

            if (optionA != null)
            {
                return (Option.Value == optionA.Option.Value);
            }

            EvvoTix.BacklightResumeOption option = obj as EvvoTix.BacklightResumeOption;

            if (option != null)
            {
                return (Option.Value == option.Value);
            }

            // Unboxing a null or a value of another type throws here, and the catch turns that
            // into false.
            try
            {
                EvvoTix.BacklightResumeValue optionValue = (EvvoTix.BacklightResumeValue)obj;
                return (Option.Value == optionValue);
            }
            catch { }

            return false;
        }
    }
}
