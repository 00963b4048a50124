using PerformanceTuningLibrary;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Defines communication between the service and the Power Control Console service client.
    /// </summary>
    [ServiceContract]
    internal interface IPerformanceTuningServiceContract
    {
        /// <summary>
        /// Nullable result, so null is distinct from a plain true or false answer.
        /// </summary>
        [OperationContract]                     
        Boolean? GetPowerLevelControlSupported();

        /// <summary>
        /// Obtain the BIOS power profile PL1 time window settings
        /// </summary>
        [OperationContract]
        PowerSetting GetCurrentPowerSettings();

        /// <summary>
        /// Get the Bios power profiles configured for the device
        /// </summary>
        [OperationContract]
        List<PowerProfile> GetSupportedPowerProfiles();
        /// <summary>
        /// These checks return nullable values as well, so callers must allow for null as well as
        /// true or false.
        /// </summary>
        [OperationContract]
        Boolean? IsFanEcSupported();
        [OperationContract]
        Boolean? IsFanProfilesSupported();
        /// <summary>
        /// Profiles and fan modes are picked by name strings, which must match the names from
        /// GetSupportedFanModes.
        /// </summary>
        [OperationContract]
        FanProfile GetFanProfileData(String fanProfileName);
        [OperationContract]
        List<String> GetSupportedFanModes();
        [OperationContract]
        String GetCurrentBiosFanModeName();
        [OperationContract]
        Boolean SetFanMode(String FanMode);

        /// <summary>
        /// Sets the custom power settings for the platform
        /// </summary>
        /// <param name="PowerSetting">PowerSetting object containing the platform power settings</param>
        [OperationContract]
        Boolean SetCustomPowerSetting(PowerSetting PowerSetting);

        /// <summary>
        /// Applies the named power profile from the Bios
        /// </summary>
        [OperationContract]
        Boolean ApplyBiosPowerProfile(String PowerProfileName);
        /// <summary>
        /// Names the fan types that SetFanCustom settings can target.
        /// </summary>
        [OperationContract]
        List<string> SupportedFanTypes();
        [OperationContract]
        Boolean SetFanCustom(PerformanceTuningLibrary.FanControl.AllFanSettings FanSettings);
        /// <summary>
        /// Turns the fan-off option on or off for the named fan mode.
        /// </summary>
        [OperationContract]
        Boolean SetFanOffConfiguration(String FanMode, Boolean isFanOff);
    }
}
