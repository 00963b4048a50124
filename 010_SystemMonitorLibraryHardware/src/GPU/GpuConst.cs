/*
 * Holds the OpenHardwareMonitor sensor names, WMI queries, engine counter details and dictionary
 * keys that Gpu uses to build its results.
 */
namespace SystemMonitorLibrary.Hardware.Gpu
{
    static class GpuConst
    {
        public const string GPU_CORE = "GPU Core";

        public const string GPU_MEMORY = "GPU Memory";

        public const string GPU_MEMORY_TOTAL = "GPU Memory Total";

        /// <summary>
        /// Marks 3D engine rows in the GPU engine counter instance paths. Gpu splits each path on
        /// '_' and reads the token at the next index as the GPU id.
        /// </summary>
        public const string PERF_MON_ENG_3D = "engtype_3D";

        public const int PERF_MON_GPU_ID_INDEX = 7;

        public const string PERF_MON_UTILIZATION_PERCENTAGE = "UtilizationPercentage";

        /// <summary>
        /// Temperature sensor on the CPU hardware that Gpu reports as the integrated GPU
        /// temperature.
        /// </summary>
        public const string CPU_PACKAGE = "CPU Package";

        public const string NAME_KEY = "Name";

        public const string USAGE_KEY = "Usage";

        public const string TEMPERATURE_KEY = "Temperature";

        public const string CORE_CLOCK_SPEED_KEY = "CoreClockSpeed";

        public const string MEMORY_CLOCK_SPEED_KEY = "MemoryClockSpeed";

        public const string MEMORY_KEY = "Memory";

        /// <summary>
        /// Used for Intel integrated names and for the V4 discrete fallback.
        /// </summary>
        public const string IGPU_NAME_QUERY = "SELECT * FROM Win32_VideoController";

        public const string IGPU_USAGE_QUERY =
            "SELECT * FROM Win32_PerfFormattedData_GPUPerformanceCounters_GPUEngine";

        /// <summary>
        /// Intel key.
        /// </summary>
        public const string INTEL_KEY = "Intel(R)";

        /// <summary>
        /// Intel for Iris.
        /// </summary>
        public const string INTEL_KEY_IRIS = "Intel(R) Iris(R)";

        /// <summary>
        /// Graphics key.
        /// </summary>
        public const string GRAPHICS_KEY = "Graphics";

        /// <summary>
        /// Bit conversion value for Memory conversion.
        /// </summary>
        public const int BIT_CONVERSION_VALUE = 1024 * 1024 * 1024;
    }
}
