/*
 * Declares two ushort enums that name raw storage codes. BusType covers the interface a drive is
 * attached through, codes 0 to 0x11, and MediaType covers HDD, SSD, SCM or unspecified. Casting
 * any other code gives an unnamed value.
 */
#region Using Directives

using System.Management;

#endregion

namespace SystemMonitorLibrary.Hardware.Storage
{
    public static class StorageInterfaceEnums
    {
        /// <summary>
        /// This enum indicates Drive's BusType.
        /// </summary>
        public enum BusType : ushort
        {
            Unknown = 0x00,
            SCSI = 0x01,
            ATAPI = 0x02,
            ATA = 0x03,
            IEEE1394 = 0x04,
            SSA = 0x05,
            FibreChannel = 0x06,
            USB = 0x07,
            RAID = 0x08,
            iSCSI = 0x09,
            SAS = 0x0A,
            SATA = 0x0B,
            SD = 0x0C,
            MMC = 0x0D,
            MAX = 0x0E,
            FileBackedVirtual = 0x0F,
            StorageSpaces = 0x10,
            NVMe = 0x11
        }

        /// <summary>
        /// This enum indicates Drive's media type.
        /// </summary>
        public enum MediaType : ushort
        {
            /// <summary>
            /// MediaType has no member for 0 or 2.
            /// </summary>
            Unspecified = 1,
            HDD = 3,
            SSD = 4,
            SCM = 5
        }
    }
}
