// Stand-in for the vendor's Torritix Backlight Control provider library (EvvoTix, a device driver's COM server).
// Only the members that the project calls; see README "Stand-ins". The device state is static, as one
// keyboard serves every provider object: values set are kept and returned on the next read.
namespace EvvoTix
{
    /// <summary>One resume choice that the provider offers.</summary>
    public class BacklightResumeOption
    {
        public BacklightResumeValue Value { get; set; }
    }

    /// <summary>One turn-off timeout choice: Value units of Unit (Value is unused for Never).</summary>
    public class BacklightTimeoutOption
    {
        public int Value { get; set; }
        public BacklightTimeoutUnit Unit { get; set; }
    }

    /// <summary>The provider object (a COM coclass on Windows).</summary>
    public class BacklightControl
    {
        private static int _brightness = 50;
        private static BacklightIlluminationValue _illumination = BacklightIlluminationValue.IlluminationOnLowLight;
        private static BacklightTimeoutOption _timeout = new BacklightTimeoutOption { Value = 15, Unit = BacklightTimeoutUnit.UnitSeconds };
        private static BacklightResumeValue _resume = BacklightResumeValue.ResumeOnKeyPress;

        public int[] GetBrightnessLevels()
        {
            return new[] { 0, 25, 50, 75, 100 };
        }

        public int GetBrightnessLevelSetting()
        {
            return _brightness;
        }

        public void SetBrightnessLevelSetting(int level)
        {
            _brightness = level;
        }

        public BacklightIlluminationValue[] GetIlluminationOptions()
        {
            return (BacklightIlluminationValue[])System.Enum.GetValues(typeof(BacklightIlluminationValue));
        }

        public BacklightIlluminationValue GetIlluminationSetting()
        {
            return _illumination;
        }

        public void SetIlluminationSetting(BacklightIlluminationValue value)
        {
            _illumination = value;
        }

        public BacklightTimeoutOption[] GetTimeoutOffOptions()
        {
            return new[]
            {
                new BacklightTimeoutOption { Unit = BacklightTimeoutUnit.Never },
                new BacklightTimeoutOption { Value = 15, Unit = BacklightTimeoutUnit.UnitSeconds },
                new BacklightTimeoutOption { Value = 30, Unit = BacklightTimeoutUnit.UnitSeconds },
                new BacklightTimeoutOption { Value = 1, Unit = BacklightTimeoutUnit.UnitMinutes },
                new BacklightTimeoutOption { Value = 5, Unit = BacklightTimeoutUnit.UnitMinutes },
                new BacklightTimeoutOption { Value = 1, Unit = BacklightTimeoutUnit.UnitHours }
            };
        }

        public BacklightTimeoutOption GetTimeoutOffSetting()
        {
            return _timeout;
        }

        public void SetTimeoutOffSetting(BacklightTimeoutOption option)
        {
            _timeout = option;
        }

        public BacklightResumeOption[] GetResumeOptions()
        {
            return new[]
            {
                new BacklightResumeOption { Value = BacklightResumeValue.ResumeOnKeyPress },
                new BacklightResumeOption { Value = BacklightResumeValue.ResumeHIDActivity }
            };
        }

        public BacklightResumeOption GetResumeSetting()
        {
            return new BacklightResumeOption { Value = _resume };
        }

        public void SetResumeSetting(BacklightResumeOption option)
        {
            _resume = option.Value;
        }
    }
}
