using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EvvoTix;
using Torritix.FeatureEnhancementPack.Common;

namespace Torritix.FeatureEnhancementPack.BacklightSettings
{
    /// <summary>
    /// The Backlight tab of Control Panel's Keyboard Properties. Shows the settings of the Torritix
    /// Backlight Control provider and writes the changed ones back on Apply or OK.
    /// </summary>
    [ComVisible(true)]
    [Guid("31F5B46D-8F40-4474-B5AD-EB0F09236AD4")]
    [PropertySheetCtrlPanelPage(CtrlPanelPropertyPage.Keyboard)]
    [PropertySheetTitleResource("Backlight")]
    public class BacklightPage : PropertySheetBase
    {
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        private BacklightControl _provider;
        private int[] _levels;
        private BacklightTimeoutOption[] _timeouts;

        /// <summary>
        /// The selection (brightness, illumination, turn off, resume) as last read or written, so
        /// Apply writes only the settings that differ from it.
        /// </summary>
        private int[] _applied;

        private TrackBar _trkBrightness;
        private ComboBox _cboIllumination;
        private ComboBox _cboTurnoff;
        private ComboBox _cboResume;

        public BacklightPage()
        {
            InitializeComponent();
            LoadSettings();

            // Attached after loading, so that only the user's edits set PendingChange.
            _trkBrightness.ValueChanged += OnSettingChanged;
            _cboIllumination.SelectedIndexChanged += OnSettingChanged;
            _cboTurnoff.SelectedIndexChanged += OnSettingChanged;
            _cboResume.SelectedIndexChanged += OnSettingChanged;
            ApplyChanges += OnApplyChanges;
        }

        private void LoadSettings()
        {
            BacklightIlluminationValue[] illuminations = null;
            BacklightIlluminationValue illumination = 0;
            BacklightTimeoutOption timeout = null;
            BacklightResumeOption[] resumes = null;
            BacklightResumeOption resume = null;
            int level = 0;

            // The first failure is reported and leaves the page disabled.
            Enabled = Call(() => _provider = new BacklightControl(), Properties.Resources.ErrorComProviderCreate, null)
                && Call(() => _levels = _provider.GetBrightnessLevels(), Properties.Resources.ErrorComGetBrightnessLevels, null)
                && Call(() => level = _provider.GetBrightnessLevelSetting(), Properties.Resources.ErrorComGetBrightnessLevelSetting, null)
                && Call(() => illuminations = _provider.GetIlluminationOptions(), Properties.Resources.ErrorComGetIlluminationOptions, null)
                && Call(() => illumination = _provider.GetIlluminationSetting(), Properties.Resources.ErrorComGetIlluminationSetting, null)
                && Call(() => _timeouts = _provider.GetTimeoutOffOptions(), Properties.Resources.ErrorComGetTimeoutOffOptions, null)
                && Call(() => timeout = _provider.GetTimeoutOffSetting(), Properties.Resources.ErrorComGetTimeoutOffSetting, null)
                && Call(() => resumes = _provider.GetResumeOptions(), Properties.Resources.ErrorComGetResumeOptions, null)
                && Call(() => resume = _provider.GetResumeSetting(), Properties.Resources.ErrorComGetResumeSetting, null);
            if (!Enabled)
            {
                return;
            }

            _trkBrightness.Maximum = _levels.Length - 1;
            _trkBrightness.Value = Math.Max(0, Array.IndexOf(_levels, level));

            foreach (BacklightIlluminationValue value in illuminations)
            {
                _cboIllumination.Items.Add(value);
            }
            _cboIllumination.SelectedItem = illumination;

            // A timeout reads "Never" or "<value> <unit>", the unit named by its resource.
            foreach (BacklightTimeoutOption option in _timeouts)
            {
                _cboTurnoff.Items.Add(option.Unit == BacklightTimeoutUnit.Never ? Properties.Resources.Never
                    : option.Value + " " + Properties.Resources.ResourceManager.GetString(option.Unit.ToString(), Properties.Resources.Culture));
                if (option.Unit == timeout.Unit && option.Value == timeout.Value)
                {
                    _cboTurnoff.SelectedIndex = _cboTurnoff.Items.Count - 1;
                }
            }

            foreach (BacklightResumeOption option in resumes)
            {
                ResumeDropDownOption item = new ResumeDropDownOption { Option = option };
                _cboResume.Items.Add(item);
                if (item.Equals(resume))
                {
                    _cboResume.SelectedItem = item;
                }
            }

            _applied = Selection();
        }

        private int[] Selection()
        {
            return new[] { _trkBrightness.Value, _cboIllumination.SelectedIndex, _cboTurnoff.SelectedIndex, _cboResume.SelectedIndex };
        }

        private void OnSettingChanged(object sender, EventArgs e)
        {
            PendingChange = true;
        }

        private void OnApplyChanges()
        {
            if (_provider == null)
            {
                TryWriteLogText(Properties.Resources.ErrorComProviderNullApplySettings);
                ShowWindowAlertText(Properties.Resources.ErrorComProviderNullApplySettings);
                return;
            }

            int[] selection = Selection();
            Action[] writes =
            {
                () => _provider.SetBrightnessLevelSetting(_levels[selection[0]]),
                () => _provider.SetIlluminationSetting((BacklightIlluminationValue)_cboIllumination.SelectedItem),
                () => _provider.SetTimeoutOffSetting(_timeouts[selection[2]]),
                () => _provider.SetResumeSetting(((ResumeDropDownOption)_cboResume.SelectedItem).Option)
            };
            string[] errors =
            {
                Properties.Resources.ErrorComSetBrightnessLevelSetting,
                Properties.Resources.ErrorComSetIlluminationSetting,
                Properties.Resources.ErrorComSetTimeoutOffSetting,
                Properties.Resources.ErrorComSetResumeSetting
            };

            for (int i = 0; i < writes.Length; i++)
            {
                if (selection[i] != _applied[i] && Call(writes[i], errors[i], Properties.Resources.ErrorApplySettingError))
                {
                    _applied[i] = selection[i];
                }
            }
        }

        /// <summary>
        /// Runs one provider call. A COM failure is logged and shown, with its own text for access
        /// denied and for a provider that is not installed, and returns false.
        /// </summary>
        private bool Call(Action call, string errorFormat, string outerFormat)
        {
            try
            {
                call();
                return true;
            }
            catch (Exception ex) when (ex is COMException || ex is UnauthorizedAccessException)
            {
                string text = ex.HResult == E_ACCESSDENIED ? Properties.Resources.ErrorComInsufficientPrivileges
                    : ex.HResult == REGDB_E_CLASSNOTREG ? Properties.Resources.ErrorFeatureNotSupported
                    : string.Format(errorFormat, "0x" + ex.HResult.ToString("X8"));
                if (outerFormat != null)
                {
                    text = string.Format(outerFormat, text);
                }
                TryWriteLogText(text, ex);
                ShowWindowAlertText(text);
                return false;
            }
        }

        /// <summary>
        /// Called on PSPCB_RELEASE: disposes the control, its child controls and its handle.
        /// </summary>
        protected override void Dispose()
        {
            ((Component)this).Dispose();
        }

        private void InitializeComponent()
        {
            _trkBrightness = new TrackBar { Location = new Point(12, 30), Size = new Size(340, 45) };
            _cboIllumination = new ComboBox { Location = new Point(90, 85), Width = 262, DropDownStyle = ComboBoxStyle.DropDownList };
            _cboTurnoff = new ComboBox { Location = new Point(90, 185), Width = 262, DropDownStyle = ComboBoxStyle.DropDownList };
            _cboResume = new ComboBox { Location = new Point(90, 220), Width = 262, DropDownStyle = ComboBoxStyle.DropDownList };

            Controls.AddRange(new Control[]
            {
                new Label { Text = Properties.Resources.KeyboardBrightness, Location = new Point(12, 12), AutoSize = true },
                _trkBrightness,
                new Label { Text = Properties.Resources.Illuminate, Location = new Point(12, 88), AutoSize = true },
                _cboIllumination,
                new Label { Text = Properties.Resources.KbdBacklightOn, Location = new Point(12, 115), Size = new Size(340, 64) },
                new Label { Text = Properties.Resources.Turnoff, Location = new Point(12, 188), AutoSize = true },
                _cboTurnoff,
                new Label { Text = Properties.Resources.Resume, Location = new Point(12, 223), AutoSize = true },
                _cboResume
            });
        }
    }
}
