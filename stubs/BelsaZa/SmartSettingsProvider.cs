// Stand-in for the BelsaZa Smart Settings service library (COM coclass 6A49608F-4584-4CFB-90C8-D836F76E138E):
// the provider, its modes and their settings as called by 005 (Smart Settings) and 006 (Touch Panel).
// Each mode's values are kept for the life of the process and shared by every provider and ModeInfo.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BelsaZa
{
    public class SmartSettingsProvider
    {
        /// <summary>
        /// Modes are the codes OutdoorMode to AirplaneMode; any other code fails as the service does
        /// with OperationNotAvailable (0xA0001001).
        /// </summary>
        public ModeInfo GetMode(SettingTypeCodes settingType)
        {
            if (settingType < SettingTypeCodes.OutdoorMode || settingType > SettingTypeCodes.AirplaneMode)
                throw new COMException("Mode not available: " + settingType, (int)SmartSettingErrorCodes.OperationNotAvailable);

            return new ModeInfo(settingType);
        }
    }

    public class ModeInfo
    {
        internal ModeInfo(SettingTypeCodes modeType)
        {
            ModeType = modeType;
            ModeSetting = new SettingInfo(modeType, modeType);
            Settings = Enumerable.Range((int)SettingTypeCodes.EnableAmbientLightSensor, 9)
                .Select(code => new SettingInfo(modeType, (SettingTypeCodes)code)).ToList();
        }

        public SettingTypeCodes ModeType { get; private set; }

        /// <summary>The mode's own on/off value.</summary>
        public SettingInfo ModeSetting { get; private set; }

        /// <summary>The settings the mode applies while it is on.</summary>
        public IList<SettingInfo> Settings { get; private set; }

        /// <summary>Sets the desired value to the current one (kept by this stand-in).</summary>
        public void Initialize()
        {
            ModeSetting.Reload();
        }

        public void TurnOn()
        {
            ModeSetting.DesiredValue = true;
        }

        public void TurnOff()
        {
            ModeSetting.DesiredValue = false;
        }
    }

    public class SettingInfo
    {
        static readonly Dictionary<string, object> __values = new Dictionary<string, object>();

        readonly string _key;
        object _value;

        internal SettingInfo(SettingTypeCodes modeType, SettingTypeCodes settingType)
        {
            SettingType = settingType;
            _key = modeType + "/" + settingType;
            Reload();
        }

        public SettingTypeCodes SettingType { get; private set; }

        /// <summary>A boxed bool; false until set.</summary>
        public object DesiredValue
        {
            get { return _value; }
            set
            {
                lock (__values) __values[_key] = value;
                _value = value;
            }
        }

        /// <summary>Reads the value again, as changed through any other ModeInfo.</summary>
        public void Reload()
        {
            lock (__values)
                _value = __values.TryGetValue(_key, out object value) ? value : false;
        }
    }
}
