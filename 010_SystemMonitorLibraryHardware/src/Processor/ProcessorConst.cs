namespace SystemMonitorLibrary.Hardware.Processor
{
    /// <summary>
    /// Sensor names and dictionary keys shared with the processor reader. Sensor names must match
    /// the hardware monitor's labels exactly.
    /// </summary>
    static class ProcessorConst
    {
        /// <summary>
        /// Total CPU Usage Keyword.
        /// </summary>
        public const string CPU_TOTAL = "CPU Total";

        /// <summary>
        /// CPU usage keyword.
        /// </summary>
        public const string CPU_CORE = "CPU Core";

        /// <summary>
        /// Name key for dictionary.
        /// </summary>
        public const string NAME_KEY = "Name";

        /// <summary>
        /// Current Usage Key for dictionary.
        /// </summary>
        public const string CURRENT_USAGE_KEY = "CurrentUsage";

        /// <summary>
        /// Current Temperature key for dictionary.
        /// </summary>
        public const string CURRENT_TEMPERATURE_KEY = "CurrentTemperature";

        /// <summary>
        /// Current Clock speed key for dictionary.
        /// </summary>
        public const string CURRENT_CLOCK_SPEED_KEY = "CurrentClockSpeed";

        /// <summary>
        /// Max Clock Speed key for dictionary.
        /// </summary>
        public const string MAX_CLOCK_SPEED_KEY = "MaxClockSpeed";

        /// <summary>
        /// WMI query to fetch Processor Information.
        /// </summary>
        public const string PROCESSORY_QUERY = "SELECT * FROM Win32_Processor";
    }
}
