/*
 * Data-contract enum naming the interface a feature is reached through; values cross WCF by member
 * name, and Error = -1 sits below the zero-based members.
 */
using System.Runtime.Serialization;

namespace NucSoftwareStudioService.FeatureSupport.Models
{
    [DataContract]
    public enum FeatureInterfaceType
    {
        [EnumMember]
        Error = -1,
        [EnumMember]
        Wmi = 0,
        [EnumMember]
        Mmio = 1,
        [EnumMember]
        Arduino = 2,
        [EnumMember]
        Usb = 3,
        [EnumMember]
        OdmSdk = 4,
        [EnumMember]
        Nss = 5,
        [EnumMember]
        Alexa = 6,
    }
}
