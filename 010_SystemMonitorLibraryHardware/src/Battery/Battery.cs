/*
 * Reads battery data from the WMI class Win32_Battery and returns it as a string dictionary.
 * GetBatteryInformation walks every property of every returned battery object and keeps the
 * status, charge and run-time values. It then uses IsBatteryPluggedIn to turn the status code into
 * a plugged-in flag. The results are written through Helper.DictionaryCheckAssign, and
 * IsBatterySupported tells callers whether any battery property was seen at all.
 */
#region Using Directives

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;

#endregion

namespace SystemMonitorLibrary.Hardware.Battery
{
    internal class Battery
    {
        #region Public Methods

        /// <summary>
        /// This method fetches overall Battery data like EstimatedChargeRemaining in percentage,  EstimatedRunTime in minutes
        /// </summary>
        /// <returns>A dictionary containing required battery information.</returns>
        public Dictionary<string, string> GetBatteryInformation()
        {
            var batteryList = new Dictionary<string, string>();
            // These locals hold the last value seen. With several battery instances, later
            // instances replace earlier ones, and any property that never appears keeps its zero
            // or false default.
            bool isPluggedIn = false;
            ushort estimatedChargeRemaining = 0;
            uint estimatedRunTime = 0;
            bool isSupported = false;

            using (var managementObjectSearcher = new ManagementObjectSearcher(BatteryConst.BATTERY_QUERY))
            using (var instances = managementObjectSearcher.Get())
            {
                foreach (var battery in instances.OfType<ManagementObject>())
                {
                    foreach (var property in battery.Properties)
                    {
                        switch (property.Name)
                        {
                            case BatteryConst.BATTERY_STATUS_KEY:
                                // Each value is unboxed directly (ushort here, uint for run time),
                                // so the WMI value must arrive as exactly that type. Seeing any
                                // one of the three properties marks the battery as supported.
                                isPluggedIn = IsBatteryPluggedIn((ushort)property.Value);
                                isSupported = true;
                                break;

                            case BatteryConst.ESTIMATED_CHARGE_REMAINING_KEY:
                                estimatedChargeRemaining = (ushort)property.Value;
                                isSupported = true;
                                break;

                            case BatteryConst.ESTIMATED_RUN_TIME_KEY:
                                estimatedRunTime = (uint)property.Value;
                                isSupported = true;
                                break;
                        }
                    }
                }
            }

            // When no Win32_Battery instance exists, or none of the three properties appear, only
            // IsBatterySupported with the value "False" is written.
            if (isSupported)
            {
                // On AC power the run time is replaced by the text Plugged in. On battery the unit
                // is appended, so 95 becomes "95 minutes".
                if (isPluggedIn)
                {
                    Helper.DictionaryCheckAssign(ref batteryList, BatteryConst.ESTIMATED_RUN_TIME_KEY, BatteryConst.PLUGGED_IN_VALUE);
                }
                else
                {
                    Helper.DictionaryCheckAssign(ref batteryList, BatteryConst.ESTIMATED_RUN_TIME_KEY, estimatedRunTime + " " + BatteryConst.MINUTES_VALUE);
                }

                // Charge is written as the bare number in invariant culture, so 80 becomes "80".
                // The supported flag is written as "True".
                Helper.DictionaryCheckAssign(ref batteryList, BatteryConst.ESTIMATED_CHARGE_REMAINING_KEY, estimatedChargeRemaining.ToString(CultureInfo.InvariantCulture));
                Helper.DictionaryCheckAssign(ref batteryList, BatteryConst.BATTERY_SUPPORTED_KEY, isSupported.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                Helper.DictionaryCheckAssign(ref batteryList, BatteryConst.BATTERY_SUPPORTED_KEY, isSupported.ToString(CultureInfo.InvariantCulture));
            }

            return batteryList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This function checks whether the system is running on battery or AC.
        /// </summary>
        /// <param name="Status">Battery Status.</param>
        /// <returns></returns>
        private bool IsBatteryPluggedIn(ushort Status)
        {
            // Unknown, FullyCharged and the four charging states count as plugged in. Other,
            // Undefined and PartiallyCharged count as running on battery.
            BatteryStatus batteryStatus = (BatteryStatus)Status;

            switch (batteryStatus)
            {
                case BatteryStatus.Other:
                case BatteryStatus.Undefined:
                case BatteryStatus.PartiallyCharged:
                    return false;

                case BatteryStatus.Unknown:
                case BatteryStatus.FullyCharged:
                case BatteryStatus.Charging:
                case BatteryStatus.ChargingHigh:
                case BatteryStatus.ChargingLow:
                case BatteryStatus.ChargingCritical:
                    return true;

                // Low (4), Critical (5) and any code outside the enum, such as 0 or 12, end up
                // here and are treated as running on battery.
                default:
                    return false;
            }

        }
        #endregion
    }
}
