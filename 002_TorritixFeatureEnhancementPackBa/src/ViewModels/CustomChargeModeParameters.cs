/*
 * Holds the start and stop thresholds of the custom charge mode, together with their allowed range
 * and minimum gap (dead band), for binding to the charge mode popup. Each time Start or Stop is
 * set, the new value is checked against the limits. A value that breaks a limit is moved to the
 * nearest allowed value and a localized message is stored in ErrorMessage. The two checks can set
 * each other's property, so one assignment may change both values before it returns.
 */
using System.Windows;
using Torritix.FeatureEnhancementPack.Common.Framework.ViewModels;
using Torritix.FeatureEnhancementPack.Common.Framework.Commands;

namespace Torritix.FeatureEnhancementPack.BatteryInformation.ViewModels
{
    public class CustomChargeModeParameters : ViewModel
    {
        private double _start;
        private double _stop;
        private double _minValue;
        /// <summary>
        /// These range and dead band values only apply until the owner copies in the battery's real
        /// limits.
        /// </summary>
        private double _maxValue = 10;
        private double _deadBand = 1;
        private string _errorMessage = string.Empty;

        #region properties
        public double Start
        {
            get
            {
                return _start;
            }
            set
            {
                // The field is stored before the check so StartChanged sees the new value; a
                // correction inside it sets Start again through this setter, so the change event
                // can be raised more than once.
                _start = value;
                // Is start within limits
                StartChanged();
                RaisePropertyChanged(() => Start);
            }
        }

        public double Stop
        {
            get
            {
                return _stop;
            }
            set
            {
                _stop = value;
                // Is stop within limits
                StopChanged();
                RaisePropertyChanged(() => Stop);
            }
        }

        public double MinValue
        {
            get
            {
                return _minValue;
            }
            // Changing a limit does not recheck Start or Stop, so the battery view model sets the
            // limits before it sets Start and Stop.
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        public double DeadBand
        {
            get
            {
                return _deadBand;
            }
            set
            {
                _deadBand = value;
                RaisePropertyChanged(() => DeadBand);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomChargeModeParameters()
        {
        }

        #endregion

        #region protected methods

        /// <summary>
        /// check the values for start entered by user
        /// </summary>
        protected void StartChanged()
        {
            // Corrections below call the other setter, which clears the message again, so each
            // message is assigned after its correction to keep it.
            ErrorMessage = string.Empty;
            // Is the Start lower than it's allowed
            if (_start < _minValue)
            {
                Start = _minValue;
                ErrorMessage = string.Format(
                    Application.Current.FindResource("localStartTooLow") as string,
                    _minValue);
            }

            // With min 0, max 10, dead band 1 and stop 5, setting Start to 6 moves Stop up to 7. A
            // stop already at the maximum is not moved and is handled by the next check.
            if ((_start + _deadBand) > _stop && _stop != _maxValue)
            {
                Stop = _start + _deadBand;
                ErrorMessage = string.Format(
                    Application.Current.FindResource("localDeadbandToSmall") as string,
                    _deadBand);
            }

            // With stop at 10 and dead band 1, setting Start to 9.5 lowers it to 9 and reports 9
            // as the highest allowed start.
            if (_stop == _maxValue && _start > (_stop-_deadBand))
            {
                Start = _stop - _deadBand;
                ErrorMessage = string.Format(
                    Application.Current.FindResource("localStartTooHigh") as string,
                    (_stop - _deadBand));
            }
        }

        /// <summary>
        /// check the values for stop entered by user
        /// </summary>
        protected void StopChanged()
        {
            ErrorMessage = string.Empty;

            if (_stop > _maxValue)
            {
                Stop = _maxValue;
                ErrorMessage = string.Format(
                    Application.Current.FindResource("localStopTooHigh") as string,
                    _maxValue);
            }

            // With min 0, dead band 1 and start 6, setting Stop to 6.5 pulls Start down to 5.5. A
            // start at the minimum is left alone.
            if (_stop - _deadBand < _start && _start != _minValue)
            {
                Start = _stop - _deadBand;
                ErrorMessage = string.Format(
                    Application.Current.FindResource("localDeadbandToSmall") as string,
                    _deadBand);
            }

            // When start sits at the minimum, stop is raised instead: with start 0 and dead band
            // 1, a Stop of 0.5 becomes 1.
            if (_start == _minValue && _stop < (_start + _deadBand))
            {
                Stop = _start + _deadBand;
                ErrorMessage = string.Format(
                    Application.Current.FindResource("localStopTooLow") as string,
                    (_start + _deadBand));
            }

        }


        #endregion
    }
}
