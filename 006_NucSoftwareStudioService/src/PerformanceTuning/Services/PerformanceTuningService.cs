/*
 * WCF facade over the static PowerLevelControl and FanControl classes of PerformanceTuningLibrary.
 * Every operation makes one library call inside a try block and turns any exception into a fixed
 * fallback. Flags and setters fall back to false, lists and strings to empty ones, and data
 * objects to a new default object. Callers therefore cannot tell a failed query from an
 * unsupported feature or an empty result, and no error detail is logged here.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NucSoftwareStudioService.Wcf;
using PerformanceTuningLibrary;

namespace NucSoftwareStudioService.PerformanceTuning.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class PerformanceTuningService : IPerformanceTuningServiceContract
    {
        public bool? GetPowerLevelControlSupported()
        {
            try
            {
                return PowerLevelControl.PowerLevelControlSupported;
            }
            catch (Exception)
            {
                // A failure returns false rather than null, so it reads the same as a library
                // answer of not supported.
                return false;
            }
        }

        public PowerSetting GetCurrentPowerSettings()
        {
            try
            {
                return PowerLevelControl.GetCurrentPowerSettings();
            }
            catch (Exception)
            {
                // The fallback is a freshly constructed PowerSetting, whose field values come from
                // its own constructor.
                return new PowerSetting();
            }
        }

        public List<PowerProfile> GetSupportedPowerProfiles()
        {
            try
            {
                return PowerLevelControl.GetSupportedPowerProfiles();
            }
            catch (Exception)
            {
                return new List<PowerProfile>();
            }
        }

        public bool? IsFanEcSupported()
        {
            try
            {
                // Read through a static property; an exception thrown while it is evaluated is
                // caught the same way as a failed call.
                return FanControl.FanEcSupported;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool? IsFanProfilesSupported()
        {
            try
            {
                return FanControl.FanProfilesSupported;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public FanProfile GetFanProfileData(string fanProfileName)
        {
            try
            {
                // The profile is looked up by the name the client passes; if the lookup throws, a
                // new FanProfile is returned.
                return FanControl.GetSelectedFanProfile(fanProfileName);
            }
            catch (Exception)
            {
                return new FanProfile();
            }
        }

        public List<string> GetSupportedFanModes()
        {
            try
            {
                return FanControl.SupportedFanModes;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public string GetCurrentBiosFanModeName()
        {
            try
            {
                return FanControl.GetCurrentBiosFanModeName();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public bool SetFanMode(string FanMode)
        {
            try
            {
                // Returns true only when the library reports success without throwing; the same
                // holds for the other setters below.
                return FanControl.SetFanMode(FanMode);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SetFanOffConfiguration(string FanMode, bool isFanOff)
        {
            try
            {
                return FanControl.SetFanOffConfiguration(FanMode, isFanOff);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SetCustomPowerSetting(PowerSetting powerSetting)
        {
            try
            {
                return PowerLevelControl.SetCustomPowerSetting(powerSetting);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ApplyBiosPowerProfile(string powerProfileName)
        {
            try
            {
                return PowerLevelControl.ApplyBiosPowerProfile(powerProfileName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<string> SupportedFanTypes()
        {
            try
            {
                return FanControl.SupportedFanTypes();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public bool SetFanCustom(FanControl.AllFanSettings FanSettings)
        {
            try
            {
                // Takes the library's own nested FanControl.AllFanSettings type, so clients send
                // that type directly over WCF.
                return FanControl.SetFanCustom(FanSettings);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
