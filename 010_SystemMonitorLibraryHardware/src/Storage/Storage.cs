/*
 * Lists local fixed disks as one string dictionary per drive, using WMI Win32_LogicalDisk, with
 * sizes in gibibytes and a usage percentage. A second query over MSFT_PhysicalDisk in the storage
 * namespace then adds an interface label that combines media type and bus type. Physical disks are
 * not matched to drives: the first non-USB disk whose media and bus values both have enum names
 * sets the label on every listed drive, and later disks change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SystemMonitorLibrary.Hardware.Storage
{
    /// <summary>
    /// Holds query strings, WMI property names and output keys. NAME_KEY and LOGICAL_DISK_KEY_NAME
    /// share the text Name, but one names the output entry and the other reads WMI.
    /// </summary>
    static class StorageConst
    {
        /// <summary>
        /// Win32_LogicalDisk reports DriveType 3 for local fixed disks, so removable, network and
        /// optical drives are skipped.
        /// </summary>
        public const int LOCAL_FIXED_DISK_VALUE = 3;
        public const string LOGICAL_DISK_QUERY = "SELECT * FROM Win32_LogicalDisk";
        public const string LOGICAL_DISK_KEY_TYPE = "DriveType";
        public const string LOGICAL_DISK_KEY_NAME = "Name";
        public const string LOGICAL_DISK_KEY_VOLUME_NAME = "VolumeName";
        public const string LOGICAL_DISK_KEY_FREE_SPACE = "FreeSpace";
        public const string LOGICAL_DISK_KEY_SIZE = "Size";
        public const string PHYSICAL_DISK_QUERY = "SELECT * FROM MSFT_PhysicalDisk";
        public const string PHYSICAL_DISK_QUERY_SCOPE = @"\\.\root\microsoft\windows\storage";
        public const string PHYSICAL_DISK_KEY_BUS_TYPE = "BusType";
        public const string PHYSICAL_DISK_KEY_MEDIA_TYPE = "MediaType";
        public const string NAME_KEY = "Name";
        public const string LOGICAL_DISK_NAME_KEY = "LogicalDiskName";
        public const string LOGICAL_DISK_VOLUME_NAME_KEY = "LogicalDiskVolumeName";
        public const string FREE_SPACE_KEY = "FreeSpace";
        public const string TOTAL_SIZE_KEY = "TotalSize";
        public const string INTERFACE_TYPE_KEY = "InterfaceType";
        public const string USAGE_KEY = "Usage";
        /// <summary>
        /// 2^30 = 1,073,741,824 bytes per gibibyte.
        /// </summary>
        public static readonly double BYTES_TO_GIBIBYTE = Math.Pow(2, 30);
    }

    class Storage
    {
        public List<Dictionary<string, string>> GetStorageInformation()
        {
            var storageInformationList = new List<Dictionary<string, string>>();

            using (var searcher = new ManagementObjectSearcher(StorageConst.LOGICAL_DISK_QUERY))
            using (var instances = searcher.Get())
            {
                foreach (var logicalDisk in instances.OfType<ManagementObject>())
                {
                    // These unboxing casts need the exact WMI types: DriveType as uint, and
                    // FreeSpace and Size as ulong.
                    if ((uint)logicalDisk[StorageConst.LOGICAL_DISK_KEY_TYPE] == StorageConst.LOCAL_FIXED_DISK_VALUE)
                    {
                        var freeSpace = (ulong)logicalDisk[StorageConst.LOGICAL_DISK_KEY_FREE_SPACE];
                        var sizeOnDisk = (ulong)logicalDisk[StorageConst.LOGICAL_DISK_KEY_SIZE];
                        // Name joins the drive letter and the volume label with a space, so C: and
                        // Data give "C: Data". Usage is 100 minus the free percentage; for
                        // example, 100 GiB free of 400 GiB gives 100 − 25 = 75.
                        var storageData = new Dictionary<string, string>
                        {
                            { StorageConst.NAME_KEY, logicalDisk[StorageConst.LOGICAL_DISK_KEY_NAME].ToString() + " " + logicalDisk[StorageConst.LOGICAL_DISK_KEY_VOLUME_NAME].ToString() },
                            { StorageConst.LOGICAL_DISK_NAME_KEY, logicalDisk[StorageConst.LOGICAL_DISK_KEY_NAME].ToString() },
                            { StorageConst.LOGICAL_DISK_VOLUME_NAME_KEY, logicalDisk[StorageConst.LOGICAL_DISK_KEY_VOLUME_NAME].ToString() },
                            { StorageConst.FREE_SPACE_KEY, Math.Round(freeSpace / StorageConst.BYTES_TO_GIBIBYTE, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) },
                            { StorageConst.TOTAL_SIZE_KEY, Math.Round(sizeOnDisk / StorageConst.BYTES_TO_GIBIBYTE, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) },
                            { StorageConst.USAGE_KEY, Math.Round(100 - (freeSpace / StorageConst.BYTES_TO_GIBIBYTE) / (sizeOnDisk / StorageConst.BYTES_TO_GIBIBYTE) * 100, 2).ToString(System.Globalization.CultureInfo.InvariantCulture) }
                        };
                        storageInformationList.Add(storageData);
                    }
                }
            }

            // The physical disk class lives in the storage namespace, so this searcher gets an
            // explicit scope instead of the default one.
            using (var searcher = new ManagementObjectSearcher(StorageConst.PHYSICAL_DISK_QUERY_SCOPE, StorageConst.PHYSICAL_DISK_QUERY))
            using (var instances = searcher.Get())
            {
                foreach (var physicalDisk in instances.OfType<ManagementObject>())
                {
                    // BusType is unboxed as ushort, and USB disks never contribute a label.
                    if ((ushort)physicalDisk[StorageConst.PHYSICAL_DISK_KEY_BUS_TYPE] != (ushort)StorageInterfaceEnums.BusType.USB)
                    {
                        foreach (var drive in storageInformationList)
                        {
                            // Enum.GetName returns null for values the enums do not define, and
                            // the check below treats that as no label.
                            string strMediaType = Enum.GetName(typeof(StorageInterfaceEnums.MediaType), physicalDisk[StorageConst.PHYSICAL_DISK_KEY_MEDIA_TYPE]);
                            string strBusType = Enum.GetName(typeof(StorageInterfaceEnums.BusType), physicalDisk[StorageConst.PHYSICAL_DISK_KEY_BUS_TYPE]);
                            // The ContainsKey test keeps the first label a drive receives, because
                            // Add would throw on a second one.
                            if (!string.IsNullOrEmpty(strMediaType) && !string.IsNullOrEmpty(strBusType) && !drive.ContainsKey(StorageConst.INTERFACE_TYPE_KEY))
                            {
                                drive.Add(StorageConst.INTERFACE_TYPE_KEY, strMediaType + "-" + strBusType);
                            }
                        }
                    }
                }
            }

            return storageInformationList;
        }
    }
}
