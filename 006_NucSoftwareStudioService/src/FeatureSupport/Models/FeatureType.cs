/*
 * Data-contract enum of the features a client can be told about, from updates and LED controls to
 * power modes, monitoring, key locks and user presence.
 */
using System.Runtime.Serialization;

namespace NucSoftwareStudioService.FeatureSupport.Models
{
    [DataContract]
    public enum FeatureType
    {
        /// <summary>
        /// Error is -1, outside the 0 to 16 range of real features, so it never matches one of
        /// them.
        /// </summary>
        [EnumMember]
        Error = -1,
        [EnumMember]
        Updates = 0,
        [EnumMember]
        ChassisLed = 1,
        [EnumMember]
        KeyboardLedSingleColor = 2,
        [EnumMember]
        KeyboardLedIndividualKeyControl = 3,
        [EnumMember]
        LightbarSingleColor = 4,
        [EnumMember]
        LightbarMultiColor = 5,
        [EnumMember]
        CpuPowerMode = 6,
        [EnumMember]
        dGpuPowerMode = 7,
        [EnumMember]
        FanPowerMode = 8,
        [EnumMember]
        SystemMonitor = 9,
        [EnumMember]
        DisplaySettings = 10,
        [EnumMember]
        KeyWinLock = 11,
        [EnumMember]
        KeyFnLock = 12,
        [EnumMember]
        KeyNumPad = 13,
        [EnumMember]
        KeyOSD = 14,
        [EnumMember]
        NucWakeSleepSettings = 15,
        [EnumMember]
        UserPresence = 16,
    }
}
