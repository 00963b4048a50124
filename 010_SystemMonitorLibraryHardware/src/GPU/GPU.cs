/*
 * Collects integrated and discrete GPU readings and returns each set as a string dictionary keyed
 * by GpuConst names. The data comes from an OpenHardwareMonitor Computer supplied by the caller,
 * from WMI video controller and GPU engine counter queries, and from the GPUData and FanControl
 * helpers. FanControl.CurrentEcVersion decides which source supplies names, usage and fallback
 * temperatures. On its GPUData path, GetDiscreteGpuInformation blocks for at least 1.6 seconds. It
 * also keeps the last positive clock and memory readings in instance fields, so later calls on the
 * same object can reuse them when a reading drops to zero.
 */
#region Using Directives

using OpenHardwareMonitor.Hardware;
using PerformanceTuningLibrary;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading;
using SystemMonitorLibrary.Hardware.Gpu;

#endregion

namespace SystemMonitorLibrary.Hardware.GPU
{
    internal class Gpu
    {
        #region Fields

        /// <summary>
        /// Hardware tree supplied by the caller. Each method calls Update on the matched hardware
        /// before it reads any sensors.
        /// </summary>
        private readonly Computer _computer;

        #endregion

        #region Variables
        #region Previous Value

        /// <summary>
        /// Last positive core clock, memory clock and memory readings from
        /// GetDiscreteGpuInformation. They are reused when a later reading is zero or less, start
        /// at 0, and last for the life of the instance.
        /// </summary>
        double previousCurrentFrequency = 0;
        double previousMemoryFrequency = 0;

        double previousdGPUMemory = 0;

        #endregion

        #region Current Value
        /// <summary>
        /// Scratch values for the GPUData paths. Because they are fields, every call on one
        /// instance shares them.
        /// </summary>
        double CurrentFrequency = 0;
        double MemoryFrequency = 0;
        double dGPUMemory = 0;
        double initialValue = 0;
        double latestValue = 0;
        double finalValue = 0;
        double iGPUValue = 0;

        #endregion
        #endregion
        /// <summary>
        /// Integrated GPU name, read once when the object is built. GetIntegratedGpuInformation
        /// retries the lookup on V4 while the name is blank, and the discrete fallback skips any
        /// controller with this name.
        /// </summary>
        string iGPUname = GPUData.GetiGPUName();

        public Gpu(Computer computer)
        {
            _computer = computer;
        }

        /// <summary>
        /// Produces Name, Usage and Temperature for the integrated GPU. On V4 the name comes from
        /// GPUData, otherwise from WMI. Usage comes from engine counters on V0 and V1 and from
        /// GPUData on every other version.
        /// </summary>
        public Dictionary<string, string> GetIntegratedGpuInformation()
        {
            var iGpuList = new Dictionary<string, string>();

            if (FanControl.CurrentEcVersion == ECVersion.V4)
            {
                if (string.IsNullOrWhiteSpace(iGPUname))
                {
                    iGPUname = GPUData.GetiGPUName();
                }

                if (!string.IsNullOrWhiteSpace(iGPUname))
                {
                    Helper.DictionaryCheckAssign(ref iGpuList, GpuConst.NAME_KEY, iGPUname);
                }
            }
            else
            {
                using (var managementObjectSearcher = new ManagementObjectSearcher(GpuConst.IGPU_NAME_QUERY))
                using (var instances = managementObjectSearcher.Get())
                {
                    var videoControllers = instances.OfType<ManagementObject>().ToList();
                    foreach (var videoController in videoControllers)
                    {
                        var name = videoController[GpuConst.NAME_KEY].ToString();

                        // Only controllers whose name contains both Intel(R) and Graphics qualify.
                        // If several match, each one is passed to DictionaryCheckAssign under the
                        // same Name key.
                        if (name.Contains(GpuConst.INTEL_KEY) && name.Contains(GpuConst.GRAPHICS_KEY))
                        {
                            Helper.DictionaryCheckAssign(ref iGpuList, GpuConst.NAME_KEY, name);
                        }
                    }
                }
            }

            if (FanControl.CurrentEcVersion == ECVersion.V1 || FanControl.CurrentEcVersion == ECVersion.V0)
            {
                using (var managementObjectSearcher = new ManagementObjectSearcher(GpuConst.IGPU_USAGE_QUERY))
                using (var gpuPerformanceCounters = managementObjectSearcher.Get())
                {
                    var gpuIds = new HashSet<string>();

                    var performanceMonitorEngines = new List<ManagementObject>();

                    // Keeps only 3D engine counter rows. The eighth underscore-separated token of
                    // each instance path is collected as the GPU id, and the HashSet drops
                    // repeats.
                    foreach (var managementBaseObject in gpuPerformanceCounters.OfType<ManagementObject>()
                        .Where(x => x.Path.RelativePath.Contains(GpuConst.PERF_MON_ENG_3D)))
                    {
                        performanceMonitorEngines.Add(managementBaseObject);
                        gpuIds.Add(managementBaseObject.Path.RelativePath.Split('_')[GpuConst.PERF_MON_GPU_ID_INDEX]);
                    }

                    // The lowest id under default string ordering is taken as the integrated GPU.
                    // This step expects at least one 3D engine row, because the Aggregate below
                    // throws InvalidOperationException on an empty list.
                    var iGpuId = gpuIds.Min();
                    var utilizationList = new List<ulong>();

                    foreach (var performanceMonitorEngine in performanceMonitorEngines.Where(x =>
                        x.Path.RelativePath.Contains(iGpuId)))
                    {
                        utilizationList.Add(
                            (ulong) performanceMonitorEngine.Properties[GpuConst.PERF_MON_UTILIZATION_PERCENTAGE]
                                .Value);
                    }

                    // Sums the utilization of every 3D engine of that GPU, then clamps the total.
                    // Engines at 30 and 85 give 115, which is reported as 100. Because the value
                    // is a ulong, the check below catches exactly 0, which is reported as 1.
                    var total = utilizationList.Aggregate((a, b) => a + b);

                    if (total > 100)
                    {
                        total = 100;
                    }

                    if (total <= 0)
                    {
                        total = 1;
                    }

                    Helper.DictionaryCheckAssign(ref iGpuList, GpuConst.USAGE_KEY, total.ToString());
                }
            }
            else
            {
                // GPUData usage is rounded before it is clamped to 1..100. Math.Round uses
                // banker's rounding, so 0.5 rounds to 0 and is then raised to 1, while 100.6
                // becomes 101 and is cut to 100.
                iGPUValue = GPUData.IGPUUsage();
                iGPUValue = Math.Round(iGPUValue);

                if (iGPUValue > 100)
                {
                    iGPUValue = 100;
                }

                if (iGPUValue < 1)
                {
                    iGPUValue = 1;
                }

                Helper.DictionaryCheckAssign(ref iGpuList, GpuConst.USAGE_KEY, iGPUValue.ToString());
            }

            // The integrated GPU temperature is taken from the CPU hardware's CPU Package
            // temperature sensor, rounded to two decimals; for example, 54.236 becomes "54.24".
            foreach (var sensor in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.CPU)
                .Select(hardware =>
                {
                    hardware.Update();
                    return hardware;
                })
                .SelectMany(hardware => hardware.Sensors.Where(sensor =>
                    sensor.SensorType == SensorType.Temperature && sensor.Name == GpuConst.CPU_PACKAGE)))
            {
                Helper.DictionaryCheckAssign(ref iGpuList, GpuConst.TEMPERATURE_KEY,
                    Math.Round((double) sensor.Value, 2).ToString(CultureInfo.InvariantCulture));
            }

            // Fallback when no CPU Package sensor was found and something is already stored. The
            // EC temperature is used only on V1 or V4 with ReadWriteControl.isDataFound already
            // set; otherwise the key gets an empty string.
            if (!iGpuList.ContainsKey(GpuConst.TEMPERATURE_KEY) && iGpuList.Count > 0)
            {
                var temperature = string.Empty;

                if ((FanControl.CurrentEcVersion == ECVersion.V1 || FanControl.CurrentEcVersion == ECVersion.V4)
                    && ReadWriteControl.isDataFound)
                {
                    temperature = FanControl.GetIntegratedGPUTemprature().ToString(CultureInfo.InvariantCulture);
                }

                Helper.DictionaryCheckAssign(ref iGpuList, GpuConst.TEMPERATURE_KEY, temperature);
            }

            return iGpuList;
        }

        /// <summary>
        /// Fills Name, Usage, Temperature, CoreClockSpeed, MemoryClockSpeed and Memory for discrete
        /// GPUs. NVIDIA and ATI hardware seen by OpenHardwareMonitor is tried first. The WMI and
        /// GPUData path runs only when that yields nothing and the EC version is V4.
        /// </summary>
        public Dictionary<string, string> GetDiscreteGpuInformation()
        {
            Dictionary<string, string> gpuList = new Dictionary<string, string>();

            foreach (IHardware item in
                from hardware in _computer.Hardware
                where hardware.HardwareType == HardwareType.GpuNvidia || hardware.HardwareType == HardwareType.GpuAti
                select hardware)
            {
                item.Update();
                // Repeated words are dropped from the hardware name while keeping the first
                // occurrence order, so "NVIDIA NVIDIA GeForce" becomes "NVIDIA GeForce".
                Helper.DictionaryCheckAssign(ref gpuList, GpuConst.NAME_KEY, string.Join(" ", item.Name.Split(' ').Distinct()));

                foreach (var sensor in item.Sensors)
                {
                    if ((sensor.SensorType == SensorType.Load) && (sensor.Name == GpuConst.GPU_CORE))
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.USAGE_KEY,
                            Math.Round((double)sensor.Value, 2).ToString(CultureInfo.InvariantCulture));
                    }
                    else if ((sensor.SensorType == SensorType.Temperature) && (sensor.Name == GpuConst.GPU_CORE))
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY,
                            Math.Round((double)sensor.Value, 2).ToString(CultureInfo.InvariantCulture));
                    }
                    else if ((sensor.SensorType == SensorType.Clock) && (sensor.Name == GpuConst.GPU_CORE))
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.CORE_CLOCK_SPEED_KEY,
                            Math.Round((double)sensor.Value, 2).ToString(CultureInfo.InvariantCulture));
                    }
                    else if ((sensor.SensorType == SensorType.Clock) && (sensor.Name == GpuConst.GPU_MEMORY))
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.MEMORY_CLOCK_SPEED_KEY,
                            Math.Round((double)sensor.Value, 2).ToString(CultureInfo.InvariantCulture));
                    }
                    else if ((sensor.SensorType == SensorType.SmallData) && (sensor.Name == GpuConst.GPU_MEMORY_TOTAL))
                    {
                        // Memory total is divided by 1024 with no rounding, so 8192 becomes "8".
                        // This value is formatted with the current culture, unlike the rounded
                        // readings above.
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.MEMORY_KEY, (sensor.Value / 1024).ToString());
                    }
                    else if (!gpuList.ContainsKey(GpuConst.TEMPERATURE_KEY) && gpuList.Count > 0)
                    {
                        // Reached for any sensor that matches none of the branches above while no
                        // temperature is stored. The name is already stored, so the Count test
                        // always passes here. The EC reading is fetched before
                        // ReadWriteControl.isDataFound is checked, and an empty string is stored
                        // when that flag is false or the version is neither V1 nor V4.
                        if (FanControl.CurrentEcVersion == ECVersion.V1 || FanControl.CurrentEcVersion == ECVersion.V4)
                        {
                            var temperature = FanControl.GetDiscreteGPUTemprature();

                            if (ReadWriteControl.isDataFound)
                            {
                                Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY,
                                    temperature.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY, string.Empty);
                            }
                        }
                        else
                        {
                            Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY, string.Empty);
                        }
                    }
                }
            }

            // Fallback for V4 when OpenHardwareMonitor found no NVIDIA or ATI device. Any WMI
            // video controller whose name differs from the integrated GPU name becomes Name, and
            // the other readings come from GPUData.
            if (gpuList.Count == 0 && FanControl.CurrentEcVersion == ECVersion.V4)
            {
                using (var managementObjectSearcher = new ManagementObjectSearcher(GpuConst.IGPU_NAME_QUERY))
                using (var instances = managementObjectSearcher.Get())
                {
                    var gpuPerformanceCounters = instances.OfType<ManagementObject>();

                    foreach (var managementBaseObject in gpuPerformanceCounters)
                    {
                        var name = managementBaseObject[GpuConst.NAME_KEY].ToString();

                        if (name != iGPUname)
                        {
                            Helper.DictionaryCheckAssign(ref gpuList, GpuConst.NAME_KEY, name);
                        }
                    }
                }

                if (gpuList.Count > 0)
                {
                    // Usage is the change between two GPUData.GPUUsage readings taken one second
                    // apart, times 100, rounded and clamped to 0..100. Readings of 12.30 and then
                    // 12.45 give 15.
                    initialValue = GPUData.GPUUsage();
                    Thread.Sleep(1000);
                    latestValue = GPUData.GPUUsage();
                    finalValue = Math.Round(((latestValue - initialValue) / 1.0) * 100);

                    if (finalValue < 0)
                    {
                        finalValue = 0;
                    }
                    else if (finalValue > 100)
                    {
                        finalValue = 100;
                    }

                    Helper.DictionaryCheckAssign(ref gpuList, GpuConst.USAGE_KEY, Math.Round(finalValue).ToString(CultureInfo.InvariantCulture));

                    // Nothing on this path sets Temperature earlier, so this block always runs. It
                    // follows the same EC rule as the sensor loop.
                    if (!gpuList.ContainsKey(GpuConst.TEMPERATURE_KEY) && gpuList.Count > 0)
                    {
                        if (FanControl.CurrentEcVersion == ECVersion.V1 || FanControl.CurrentEcVersion == ECVersion.V4)
                        {
                            var temperature = FanControl.GetDiscreteGPUTemprature();

                            if (ReadWriteControl.isDataFound)
                            {
                                Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY,
                                    temperature.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY, string.Empty);
                            }
                        }
                        else
                        {
                            Helper.DictionaryCheckAssign(ref gpuList, GpuConst.TEMPERATURE_KEY, string.Empty);
                        }
                    }

                    // Each of the three reads below is preceded by a 200 ms pause, adding 600 ms
                    // to the one-second usage wait.
                    Thread.Sleep(200);
                    CurrentFrequency = GPUData.CurrentFrequency();

                    Thread.Sleep(200);
                    MemoryFrequency = GPUData.MemoryFrequency();

                    Thread.Sleep(200);
                    dGPUMemory = GPUData.TotalMemoryUsed();

                    // A positive core clock is stored and remembered. Otherwise the remembered
                    // value is written, which is 0 if no positive reading has been seen yet.
                    if (CurrentFrequency > 0)
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.CORE_CLOCK_SPEED_KEY, CurrentFrequency.ToString(CultureInfo.InvariantCulture));
                        previousCurrentFrequency = CurrentFrequency;
                    }
                    else
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.CORE_CLOCK_SPEED_KEY, previousCurrentFrequency.ToString(CultureInfo.InvariantCulture));
                    }

                    // Memory clock is halved before it is stored, so 7000 becomes "3500". Unlike
                    // the core clock, the key is left out when both the new and the remembered
                    // values are zero.
                    if (MemoryFrequency > 0)
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.MEMORY_CLOCK_SPEED_KEY, (MemoryFrequency / 2).ToString(CultureInfo.InvariantCulture));
                        previousMemoryFrequency = MemoryFrequency;
                    }
                    else if (previousMemoryFrequency != 0)
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.MEMORY_CLOCK_SPEED_KEY, (previousMemoryFrequency / 2).ToString(CultureInfo.InvariantCulture));
                    }

                    if (dGPUMemory > 0)
                    {
                        // Memory is divided by BIT_CONVERSION_VALUE (1,073,741,824), so 4294967296
                        // becomes "4". The key is left out until a positive reading has been seen.
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.MEMORY_KEY, ((dGPUMemory / GpuConst.BIT_CONVERSION_VALUE)).ToString(CultureInfo.InvariantCulture));

                        previousdGPUMemory = dGPUMemory;
                    }
                    else if (previousdGPUMemory != 0)
                    {
                        Helper.DictionaryCheckAssign(ref gpuList, GpuConst.MEMORY_KEY, ((previousdGPUMemory / GpuConst.BIT_CONVERSION_VALUE)).ToString(CultureInfo.InvariantCulture));
                    }
                }
            }

            return gpuList;
        }
    }
}
