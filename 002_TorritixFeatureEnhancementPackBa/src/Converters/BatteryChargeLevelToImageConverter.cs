/*
 * Turns a charge text such as "57%" into a BitmapImage for one frame of a battery animation. The
 * charge number picks the frame, and whether the level is above 20 picks the folder. Anything
 * thrown while parsing or building the image falls back to frame 0 of the blue set.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    public class BatteryChargeLevelToImageConverter : IValueConverter
    {
        /// <summary>
        /// The frame number is zero-padded to three digits after the literal "00", so 57 becomes
        /// battery_ani_00057.png.
        /// </summary>
        private const string RESOURCE_FORMAT_BATTERY_BLUE = @"/Resources/Images/Battery/blue/battery_ani_00{0:D3}.png";
        private const string RESOURCE_FORMAT_BATTERY_OTHER = @"/Resources/Images/Battery/other/battery_ani_00{0:D3}.png";

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            BitmapImage retVal = null;

            try
            {
                string chargeVal = (string)value;
                // Percent signs are stripped before parsing; a null, non-string or non-numeric
                // value throws here and lands in the catch.
                int chargeLevel = int.Parse(chargeVal.Replace("%",string.Empty));

                // 21 and above use the blue set; 20 and below use the other set.
                if (chargeLevel > 20)
                {
                    string formatted = string.Format(RESOURCE_FORMAT_BATTERY_BLUE, chargeLevel);
                    retVal = new BitmapImage(new Uri(formatted, UriKind.Relative));
                }
                else
                {
                    string formatted = string.Format(RESOURCE_FORMAT_BATTERY_OTHER, chargeLevel);
                    {
                        retVal = new BitmapImage(new Uri(formatted, UriKind.Relative));
                    }
                }
            }
            catch (Exception)
            {
                retVal = new BitmapImage(new Uri(string.Format(RESOURCE_FORMAT_BATTERY_BLUE, 0), UriKind.Relative));
            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {

            throw new NotSupportedException();
        }

        #endregion
    }
}
