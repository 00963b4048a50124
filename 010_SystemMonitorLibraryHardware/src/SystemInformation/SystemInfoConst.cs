namespace SystemMonitorLibrary.Hardware.SystemInformation
{
    /// <summary>
    /// Keys for the system information dictionary, and property names of MS_SystemInformation.
    /// </summary>
    static class SystemInfoConst
    {
        /// <summary>
        /// Manufacturer key for dictionary.
        /// </summary>
        public const string MANUFACTURER_KEY = "Manufacturer";

        /// <summary>
        /// Product name key for dictionary.
        /// </summary>
        public const string PRODUCT_NAME_KEY = "ProductName";

        /// <summary>
        /// BIOS version key for dictionary.
        /// </summary>
        public const string BIOS_VERSION_KEY = "BiosVersion";

        /// <summary>
        /// EC firmware version key for dictionary.
        /// </summary>
        public const string EC_FIRMWARE_VERSION_KEY = "ECFirmwareVersion";

        /// <summary>
        /// System SKU key for dictionary
        /// </summary>
        public const string SYSTEM_SKU_KEY = "SystemSKU";

        /// <summary>
        /// System version key for dictionary.
        /// </summary>
        public const string SYSTEM_VERSION_KEY = "SystemVersion";

        /// <summary>
        /// Base board version key for dictionary.
        /// </summary>
        public const string BASEBOARDVERSION_KEY = "BaseBoardVersion";

        /// <summary>
        /// SMBIOS wmi scope.
        /// </summary>
        public const string WMI_ROOT = @"root\WMI";

        /// <summary>
        /// SMBIOS WMI query.
        /// </summary>
        public const string SYSTEM_INFORMATION_QUERY = "SELECT * FROM MS_SystemInformation";

        /// <summary>
        /// Manufacturer property from MS_Systeminformation.
        /// </summary>
        public const string MANUFACTURER_WMI_KEY = "SystemManufacturer";

        /// <summary>
        /// Product name property from MS_Systeminformation.
        /// </summary>
        public const string PRODUCT_NAME_WMI_KEY = "SystemProductName";

        /// <summary>
        /// BIOS version property from MS_Systeminformation.
        /// </summary>
        public const string BIOS_VERSION_WMI_KEY = "BIOSVersion";

        /// <summary>
        /// EC firmware version major release property from MS_Systeminformation.
        /// </summary>
        public const string EC_FIRMWARE_VERSION_MAJOR_WMI_KEY = "ECFirmwareMajorRelease";

        /// <summary>
        /// EC firmware version minor release property from MS_Systeminformation.
        /// </summary>
        public const string EC_FIRMWARE_VERSION_MINOR_WMI_KEY = "ECFirmwareMinorRelease";
    }
}
