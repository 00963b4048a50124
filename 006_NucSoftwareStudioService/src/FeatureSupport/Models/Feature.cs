/*
 * Serializable record of one platform feature decoded from the capability report: its type, the
 * interfaces it can be driven through, a display priority and an index.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NucSoftwareStudioService.FeatureSupport.Models
{
    [DataContract]
    public class Feature
    {
        [DataMember]
        public FeatureType Type { get; set; }

        [DataMember]
        public List<FeatureInterfaceType> SupportedInterfaces { get; set; }

        [DataMember]
        public int PriorityLevel { get; set; }

        [DataMember]
        public int Index { get; set; }

        public Feature()
        {
        }

        /// <summary>
        /// Stores the given interface list itself, not a copy.
        /// </summary>
        public Feature(FeatureType type, List<FeatureInterfaceType> interfaces, int priority, int index)
        {
            Type = type;
            SupportedInterfaces = interfaces;
            PriorityLevel = priority;
            Index = index;
        }
    }
}
