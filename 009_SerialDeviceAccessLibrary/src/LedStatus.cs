using System.Collections.Generic;

namespace SerialDeviceAccessLibrary
{
    /// <summary>
    /// LED status object for current settings in serial access
    /// V1 class Obsolete
    /// </summary>
    public class LedStatus
    {
        /// <summary>
        /// LED Pattern 
        /// </summary>
        public List<LedPattern> LedPatternList { get; set; } = new List<LedPattern>();

        /// <summary>
        /// Setting button information
        /// </summary>
        public BntStatus ButtonStatus { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public LedStatus() { }
    }
}
