/*
 * Gathers processor details into one string dictionary. The name comes from a WMI query; load,
 * averaged core clocks and averaged core temperatures come from the OpenHardwareMonitor CPU
 * sensors. Numbers are written with the invariant culture and rounded to two decimals. When no
 * core temperature sensor is found, the temperature falls back to FanControl's EC reading on the
 * NSS and NF EC versions, and is otherwise an empty string. Every write goes through
 * DictionaryCheckAssign, so a later WMI instance or CPU item overwrites the keys an earlier one
 * set.
 */
using OpenHardwareMonitor.Hardware;
using PerformanceTuningLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SystemMonitorLibrary.Hardware.Processor
{
    class Processor
    {
        private readonly Computer _computer;

        public Processor(Computer computer)
        {
            _computer = computer;
        }
        public Dictionary<string, string> GetProcessorInformation()
        {
            var objProcessorData = new Dictionary<string, string>();

            using (var objMos = new ManagementObjectSearcher(ProcessorConst.PROCESSORY_QUERY))
            using (var instances = objMos.Get())
            {
                foreach (ManagementObject objMo in instances.OfType<ManagementObject>())
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.NAME_KEY, (string)objMo[ProcessorConst.NAME_KEY]);
                    // Each result is disposed as soon as its name has been copied; the searcher
                    // and the collection are disposed by the using blocks.
                    objMo.Dispose();
                }
            }

            foreach (var hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.CPU))
            {
                hardware.Update();

                // The lists are created fresh for each CPU item, so averages never mix sensors
                // from different items; only the last item's values remain in the dictionary.
                var coreClockSpeeds = new List<float?>();
                var coreClockMaximum = new List<float?>();
                var coreTemprature = new List<float?>();

                foreach (ISensor sensor in hardware.Sensors)
                {
                    if (sensor.SensorType == SensorType.Load && sensor.Name == ProcessorConst.CPU_TOTAL)
                    {
                        Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_USAGE_KEY, Math.Round((double)sensor.Value, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if ((sensor.SensorType == SensorType.Clock && sensor.Name.Contains(ProcessorConst.CPU_CORE)))
                    {
                        // A clock sensor whose name contains the core marker adds both its current
                        // value and its maximum; null readings are kept in the lists.
                        coreClockSpeeds.Add(sensor.Value);
                        coreClockMaximum.Add(sensor.Max);
                    }
                    else if (sensor.SensorType == SensorType.Temperature && sensor.Name.Contains(ProcessorConst.CPU_CORE))
                    {
                        coreTemprature.Add(sensor.Value);
                    }
                }
                // Average over float? skips nulls and returns null only if every entry is null.
                // For example, 3200, 3600 and null average to 3400.
                if (coreClockSpeeds.Count > 0)
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_CLOCK_SPEED_KEY, Math.Round((double)coreClockSpeeds.Average(), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    // An empty string rather than a missing key marks a CPU item without core
                    // clock sensors, so the key exists once any CPU item was seen.
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_CLOCK_SPEED_KEY, string.Empty);
                }
                if (coreClockMaximum.Count > 0)
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.MAX_CLOCK_SPEED_KEY, Math.Round((double)coreClockMaximum.Average(), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.MAX_CLOCK_SPEED_KEY, string.Empty);
                }
                if (coreTemprature.Count > 0)
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_TEMPERATURE_KEY, Math.Round((double)coreTemprature.Average(), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (FanControl.CurrentEcVersion == ECVersion.NSS || FanControl.CurrentEcVersion == ECVersion.NF)
                {
                    // The EC reading is a whole number. ReadWriteControl.isDataFound is checked
                    // right after this call and decides whether that number or an empty string is
                    // stored.
                    int processorTemperature = FanControl.GetCPUTemprature();
                    if (ReadWriteControl.isDataFound)
                    {
                        Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_TEMPERATURE_KEY, processorTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_TEMPERATURE_KEY, string.Empty);
                    }
                }
                else
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, ProcessorConst.CURRENT_TEMPERATURE_KEY, string.Empty);
                }

            }
            return objProcessorData;
        }
    }
}
