/*
 * Names the raw ushort battery status codes 1 to 11 so that Battery.IsBatteryPluggedIn can switch
 * on them. Codes outside that range cast to unnamed values.
 */
#region Using Directives


#endregion

namespace SystemMonitorLibrary.Hardware.Battery
{
    /// <summary>
    /// Battery status enum.
    /// </summary>
    enum BatteryStatus : ushort
    {
        Other = 1,
        Unknown = 2,
        FullyCharged = 3,
        Low = 4,
        Critical = 5,
        Charging = 6,
        ChargingHigh = 7,
        ChargingLow = 8,
        ChargingCritical = 9,
        Undefined = 10,
        PartiallyCharged = 11
    }
}
