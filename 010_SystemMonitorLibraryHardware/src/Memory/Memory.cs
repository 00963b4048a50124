/*
 * Reads RAM sensors from a shared OpenHardwareMonitor Computer and returns them as
 * invariant-culture strings keyed by MemoryConst keys. Each RAM hardware item is updated before
 * its sensors are read. Load, available and used values are rounded to two decimals, and a total
 * is derived afterwards from the last available and used readings seen.
 */
using OpenHardwareMonitor.Hardware;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SystemMonitorLibrary.Hardware.Memory
{
    class Memory
    {
        private readonly Computer _computer;

        public Memory(Computer computer)
        {
            _computer = computer;
        }

        public Dictionary<string, string> GetMemoryInformation()
        {
            var objMemoryData = new Dictionary<string, string>();
            // Both start at zero, so the total key is written even when a sensor is absent: it
            // then holds only the other value, or 0 if neither exists.
            double availableMemory = 0;
            double usedMemory = 0;

            foreach (var hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.RAM))
            {
                hardware.Update();

                foreach (var sensor in hardware.Sensors)
                {
                    if (sensor.SensorType == SensorType.Load && sensor.Name == MemoryConst.MEMORY_NAME)
                    {
                        // Casting the nullable sensor.Value to double throws when the sensor has
                        // no reading; GetMemoryInformationAsync catches and logs that.
                        Helper.DictionaryCheckAssign(ref objMemoryData, MemoryConst.USAGE_KEY, Math.Round((double)sensor.Value, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (sensor.SensorType == SensorType.Data && sensor.Name == MemoryConst.MEMORY_AVAILABLE)
                    {
                        availableMemory = Math.Round((double)sensor.Value, 2);
                        Helper.DictionaryCheckAssign(ref objMemoryData, MemoryConst.AVAILABLE_MEMORY_KEY, availableMemory.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (sensor.SensorType == SensorType.Data && sensor.Name == MemoryConst.MEMORY_USED)
                    {
                        usedMemory = Math.Round((double)sensor.Value, 2);
                        Helper.DictionaryCheckAssign(ref objMemoryData, MemoryConst.USED_MEMORY_KEY, usedMemory.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }

            // The total is summed from values already rounded to two places; for example,
            // available 9.5 and used 6.25 give 15.75.
            var totalMemory = Math.Round(availableMemory + usedMemory, 2);
            Helper.DictionaryCheckAssign(ref objMemoryData, MemoryConst.TOTAL_MEMORY_KEY, totalMemory.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return objMemoryData;
        }
    }
}
