namespace SystemMonitorLibrary.Hardware.Memory
{
    /// <summary>
    /// Constants for Memory class.
    /// </summary>
    static class MemoryConst
    {
        /// <summary>
        /// System RAM name keyword.
        /// </summary>
        public const string MEMORY_NAME = "Memory";

        /// <summary>
        /// System RAM used keyword.
        /// </summary>
        public const string MEMORY_USED = "Used Memory";

        /// <summary>
        /// System RAM available keyword.
        /// </summary>
        public const string MEMORY_AVAILABLE = "Available Memory";

        /// <summary>
        /// System RAM used keyword for dictionary.
        /// </summary>
        public const string USED_MEMORY_KEY = "UsedMemory";

        /// <summary>
        /// System RAM available keyword for dictionary.
        /// </summary>
        public const string AVAILABLE_MEMORY_KEY = "AvailableMemory";

        /// <summary>
        /// Usage key for dictionary.
        /// </summary>
        public const string USAGE_KEY = "Usage";

        /// <summary>
        /// Total Memory Key for dictionary.
        /// </summary>
        public const string TOTAL_MEMORY_KEY = "TotalMemory";
    }
}
