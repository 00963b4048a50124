namespace SystemMonitorLibrary.Hardware.Battery
{
    /// <summary>
    /// Constant class for Battery class.
    /// </summary>
    static class BatteryConst
    {
        /// <summary>
        /// Battery Estimated Charge remaining key for dictionary.
        /// </summary>
        public const string ESTIMATED_CHARGE_REMAINING_KEY = "EstimatedChargeRemaining";

        /// <summary>
        /// Battery estimated run time key for dictionary.
        /// </summary>
        public const string ESTIMATED_RUN_TIME_KEY = "EstimatedRunTime";

        /// <summary>
        /// WMI query to fetch battery information.
        /// </summary>
        public const string BATTERY_QUERY = "SELECT * FROM Win32_Battery";

        /// <summary>
        /// Battery status key for dictionary.
        /// </summary>
        public const string BATTERY_STATUS_KEY = "BatteryStatus";

        /// <summary>
        /// Plugged In value to determine battery status.
        /// </summary>
        public const string PLUGGED_IN_VALUE = "Plugged in";

        /// <summary>
        /// Minutes measurement unit value.
        /// </summary>
        public const string MINUTES_VALUE = "minutes";

        /// <summary>
        /// Battery supported key for dictionary.
        /// </summary>
        public const string BATTERY_SUPPORTED_KEY = "IsBatterySupported";
    }
}
