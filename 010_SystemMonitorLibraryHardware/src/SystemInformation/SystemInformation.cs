/*
 * Collects system identity values (manufacturer, product name, BIOS version, EC firmware version,
 * SKU, system version and baseboard version) from a WMI query run in the namespace
 * SystemInfoConst.WMI_ROOT. Each result object writes the same keys, so with several instances the
 * last one's values remain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SystemMonitorLibrary.Hardware.SystemInformation
{
    class SystemInformation
    {
        public Dictionary<string, string> GetSystemInformation()
        {
            var objSystemInformationData = new Dictionary<string, string>();

            using (var objMos = new ManagementObjectSearcher(SystemInfoConst.WMI_ROOT, SystemInfoConst.SYSTEM_INFORMATION_QUERY))
            using (var instances = objMos.Get())
            {
                foreach (ManagementObject objMo in instances.OfType<ManagementObject>())
                {
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.MANUFACTURER_KEY, objMo[SystemInfoConst.MANUFACTURER_WMI_KEY].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.PRODUCT_NAME_KEY, objMo[SystemInfoConst.PRODUCT_NAME_WMI_KEY].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.BIOS_VERSION_KEY, objMo[SystemInfoConst.BIOS_VERSION_WMI_KEY].ToString());
                    // The EC firmware version is built as major.minor; for example, 1 and 20 give
                    // "1.20".
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.EC_FIRMWARE_VERSION_KEY, objMo[SystemInfoConst.EC_FIRMWARE_VERSION_MAJOR_WMI_KEY].ToString() + "." + objMo[SystemInfoConst.EC_FIRMWARE_VERSION_MINOR_WMI_KEY].ToString());
                    // These three properties are named inline rather than through SystemInfoConst.
                    // A null value makes ToString throw, and GetSystemInformationAsync logs that.
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.SYSTEM_SKU_KEY, objMo["SystemSKU"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.SYSTEM_VERSION_KEY, objMo["SystemVersion"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, SystemInfoConst.BASEBOARDVERSION_KEY, objMo["BaseBoardVersion"].ToString());
                }
            }

            return objSystemInformationData;
        }
    }
}
