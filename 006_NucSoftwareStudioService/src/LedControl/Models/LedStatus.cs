/*
 * Data contract pairing a button status with a list of LED patterns. The list starts empty rather
 * than null.
 */
using SerialDeviceAccessLibrary;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NucSoftwareStudioService.LedControl.Models
{
    [DataContract]
    public class LedStatus
    {
        [DataMember]
        public BntStatus ButtonStatus { get; set; }

        [DataMember]
        public List<LedPattern> LedPatternList { get; set; } = new List<LedPattern>();

        public LedStatus()
        {
        }
    }
}
