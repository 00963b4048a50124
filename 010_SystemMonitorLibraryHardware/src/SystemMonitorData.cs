using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SystemMonitorLibrary.Hardware
{
    /// <summary>
    /// One snapshot of the system monitor readings, sent to subscribers with the fan data. A reader
    /// that gave no result leaves its property null.
    /// </summary>
    [DataContract]
    public class SystemMonitorData
    {
        [DataMember]
        public Dictionary<string, string> SystemInformation { get; set; }

        [DataMember]
        public Dictionary<string, string> BatteryInformation { get; set; }

        [DataMember]
        public Dictionary<string, string> ProcessorInformation { get; set; }

        [DataMember]
        public Dictionary<string, string> IntegratedGpuInformation { get; set; }

        [DataMember]
        public Dictionary<string, string> DiscreteGpuInformation { get; set; }

        [DataMember]
        public Dictionary<string, string> MemoryInformation { get; set; }

        [DataMember]
        public List<Dictionary<string, string>> StorageInformation { get; set; }
    }
}
