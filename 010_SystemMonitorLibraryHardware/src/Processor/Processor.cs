using OpenHardwareMonitor.Hardware;
using PerformanceTuningLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SystemMonitorLibrary.Hardware.Processor
{
    /// <summary>
    /// CPU name from WMI, plus load, clock and temperature from the OpenHardwareMonitor CPU
    /// sensors.
    /// </summary>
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

            using (var objMos = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
            using (var instances = objMos.Get())
            {
                foreach (ManagementObject objMo in instances.OfType<ManagementObject>())
                {
                    // With several processors, the last name wins.
                    Helper.DictionaryCheckAssign(ref objProcessorData, "Name", (string)objMo["Name"]);
                    objMo.Dispose();
                }
            }

            foreach (var hardware in _computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.CPU))
            {
                // Sensor values only refresh on Update, so it must come before reading them.
                hardware.Update();

                var coreClockSpeeds = new List<float?>();
                var coreClockMaximum = new List<float?>();
                var coreTemprature = new List<float?>();

                foreach (ISensor sensor in hardware.Sensors)
                {
                    if (sensor.SensorType == SensorType.Load && sensor.Name == "CPU Total")
                    {
                        // Value is float?; a sensor with no value throws on the cast, and the
                        // client catches it.
                        Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentUsage", Math.Round((double)sensor.Value, 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if ((sensor.SensorType == SensorType.Clock && sensor.Name.Contains("CPU Core")))
                    {
                        coreClockSpeeds.Add(sensor.Value);
                        coreClockMaximum.Add(sensor.Max);
                    }
                    else if (sensor.SensorType == SensorType.Temperature && sensor.Name.Contains("CPU Core"))
                    {
                        coreTemprature.Add(sensor.Value);
                    }
                }
                // Values are averaged across cores: cores at 2400 and 2600 give "2500". An empty
                // string keeps the key present when no core sensors exist.
                if (coreClockSpeeds.Count > 0)
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentClockSpeed", Math.Round((double)coreClockSpeeds.Average(), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentClockSpeed", string.Empty);
                }
                if (coreClockMaximum.Count > 0)
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, "MaxClockSpeed", Math.Round((double)coreClockMaximum.Average(), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, "MaxClockSpeed", string.Empty);
                }
                if (coreTemprature.Count > 0)
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentTemperature", Math.Round((double)coreTemprature.Average(), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (FanControl.CurrentEcVersion == ECVersion.NSS || FanControl.CurrentEcVersion == ECVersion.NF)
                {
                    int _processorTemp = FanControl.GetCPUTemprature();
                    if (ReadWriteControl.isDataFound)
                    {
                        Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentTemperature", _processorTemp.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentTemperature", string.Empty);
                    }
                }
                else
                {
                    Helper.DictionaryCheckAssign(ref objProcessorData, "CurrentTemperature", string.Empty);
                }

            }
            return objProcessorData;
        }
    }
}
