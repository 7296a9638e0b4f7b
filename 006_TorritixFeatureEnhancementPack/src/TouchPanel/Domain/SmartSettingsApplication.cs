/*
 * Talks to an external settings component through a COM object created by CLSID and, when its
 * executable is running, by launching that executable with a command. The provider object and two
 * flags are static and shared, so COM creation is tried only once per process and the
 * airplane-mode resynchronization runs at most once. AirplaneModeValue is the entry point: it
 * checks IsInstalled first, which creates the provider that every later call uses.
 */
using System;
using System.Windows;
using System.Diagnostics;

namespace Torritix.FeatureEnhancementPack.TouchPanel.Domain
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// Static class used to communicate with Torritix Smart Settings
    /// application.
    /// </summary>
    public static class SmartSettingsApplication
    {
        #region Declarations

        /// <summary>
        /// Used both to build the launch path beside App.ExePath and, without its extension, as the
        /// substring IsRunning searches for.
        /// </summary>
        private const string EXE_NAME =  "SmartSettings.exe";

        private static BelsaZa.SmartSettingsProvider __provider = null;

        private static bool __tryCreateProvider = true;
        private static bool __initAirplaneMode = true;

        //----------------------------------------------------------------------
        public static bool IsInstalled
        {
            get
            {
                bool bIsInstalled = false;
                // Creation runs only on the first access; a failure leaves the provider null and
                // is never retried, so later calls return false.
                if (__tryCreateProvider == true)
                {
                    try
                    {
                        // Using late binding voids dependencies problems
                        Type providerType = Type.GetTypeFromCLSID(new Guid("6A49608F-4584-4CFB-90C8-D836F76E138E"));
                        __provider = (BelsaZa.SmartSettingsProvider)Activator.CreateInstance(providerType);
                        bIsInstalled = true;
                    }
                    catch
                    {
                        __provider = null;
                    }

                    __tryCreateProvider = false;
                }

                if (__provider != null)
                {
                    bIsInstalled = true;
                }

                return bIsInstalled;
            }
        }

        //----------------------------------------------------------------------
        public static bool IsRunning
        {
            get
            {
                bool bIsRunning = false;

                // Searching for SmartSettings process
                Process[] processes = Process.GetProcesses();

                foreach (Process process in processes)
                {
                    try
                    {
                        // Matches by substring of the full main module path. Reading MainModule
                        // throws for processes this one cannot inspect, and those are skipped.
                        if (process.MainModule.FileName.Contains(System.IO.Path.GetFileNameWithoutExtension(EXE_NAME)))
                        {
                            bIsRunning = true;
                            break;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
                return bIsRunning;
            }
        }

        //----------------------------------------------------------------------
        private static void SendAirplaneModeChangeMessage(bool state)
        {
            // The executable is looked for in the folder of App.ExePath; the argument picks on or
            // off.
            string executablePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(App.ExePath), EXE_NAME);
            using (Process smartSettingsProcess = Process.Start(executablePath, state ? "set-airplanemode-on" : "set-airplanemode-off"))
            {
                // Waits at most 2512 ms for the launched process to exit, then releases the handle
                // whether or not it has finished.
                smartSettingsProcess.WaitForExit(2512);
            }
        }

        //----------------------------------------------------------------------
        private static void AirplaneModeInitialize()
        {
            if (IsInstalled == true)
            {
                if (IsRunning == false)
                {
                    // Accessing the airplane mode properties will set the desired value
                    // to the current value to resynchronize with hardware.
                    BelsaZa.ModeInfo modeInfo = __provider.GetMode(BelsaZa.SettingTypeCodes.AirplaneMode);
                    modeInfo.Initialize();
                }
            }
        }

        //----------------------------------------------------------------------
        public static bool AirplaneModeValue
        {
            get
            {
                bool bEnabled = false;

                if (IsInstalled == true)
                {
                    // The flag is cleared even when AirplaneModeInitialize skipped its work
                    // because the executable was running, so a read never retries it; the setter
                    // clears it only when the executable is not running.
                    if (__initAirplaneMode == true)
                    {
                        AirplaneModeInitialize();
                        __initAirplaneMode = false;
                    }

                    BelsaZa.ModeInfo modeInfo = __provider.GetMode(BelsaZa.SettingTypeCodes.AirplaneMode);
                    // Reload refreshes the setting before DesiredValue is read; the cast assumes
                    // that value is a boolean.
                    modeInfo.ModeSetting.Reload();
                    bEnabled = (bool)modeInfo.ModeSetting.DesiredValue;
                }

                return bEnabled;
            }

            set 
            {
                if (IsInstalled == true)
                {
                    if (IsRunning == false)
                    {
                        if (__initAirplaneMode == true)
                        {
                            AirplaneModeInitialize();
                            __initAirplaneMode = false;
                        }
                    }

                    BelsaZa.ModeInfo modeInfo = __provider.GetMode(BelsaZa.SettingTypeCodes.AirplaneMode);

                    // Accessing the airplane mode properties will set the desired value
                    // to the current value to resynchronize with hardware.
                    modeInfo.ModeSetting.Reload();

                    if (value == true)
                        modeInfo.TurnOn();
                    else
                        modeInfo.TurnOff();

                    // The provider is changed first, and the running process is then also sent the
                    // new state by launching a second copy with the command. IsRunning is checked
                    // again here, so the answer can differ from the earlier check.
                    if (IsRunning == true)
                    {
                        SendAirplaneModeChangeMessage(value);
                    }
                }
            }
        }
        #endregion



    }
}
