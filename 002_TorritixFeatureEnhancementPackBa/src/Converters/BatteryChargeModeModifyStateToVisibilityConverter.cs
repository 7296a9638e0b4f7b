/*
 * Makes a Visibility from whether a bound BatteryChargeModeModifyFlag equals the configured State.
 * As a markup extension, it can be created and configured inline in XAML. A match gives
 * StateTrueResult; anything else, including a value that fails the cast, gives StateFalseResult.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

using TorritixPowerExtLib;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.Converters
{
    [ValueConversion(typeof(BatteryChargeModeModifyFlag), typeof(Visibility))]
    public class BatteryChargeModeModifyStateToVisibilityConverter : MarkupExtension, IValueConverter
    {
        #region IValueConverter Members

        public Visibility StateTrueResult { get; set; }
        public Visibility StateFalseResult { get; set; }
        public BatteryChargeModeModifyFlag State { get; set; }

        /// <summary>
        /// With these defaults, the element shows only when the flag is CanModify and collapses
        /// otherwise.
        /// </summary>
        public BatteryChargeModeModifyStateToVisibilityConverter()
        {
            StateTrueResult = Visibility.Visible;
            StateFalseResult = Visibility.Collapsed;
            State = BatteryChargeModeModifyFlag.CanModify;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns this instance, so each XAML use gets its own object with its own property
            // settings.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            bool bRet=false;
            try
            {
                BatteryChargeModeModifyFlag modifyFlag = (BatteryChargeModeModifyFlag)value;
                bRet = (modifyFlag == State);
            }
            catch (Exception) { }
            return bRet == true ? StateTrueResult : StateFalseResult;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
