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

            // Every property is read through ToString, so a null property throws
            // NullReferenceException. The client then logs it and returns the previous result.
            using (var objMos = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MS_SystemInformation"))
            using (var instances = objMos.Get())
            {
                // With several instances the last one's values win. With none, the dictionary is
                // returned empty.
                foreach (ManagementObject objMo in instances.OfType<ManagementObject>())
                {
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "Manufacturer", objMo["SystemManufacturer"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "ProductName", objMo["SystemProductName"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "BiosVersion", objMo["BIOSVersion"].ToString());
                    // The firmware version is "major.minor", so 1 and 7 give "1.7".
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "ECFirmwareVersion", objMo["ECFirmwareMajorRelease"].ToString() + "." + objMo["ECFirmwareMinorRelease"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "SystemSKU", objMo["SystemSKU"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "SystemVersion", objMo["SystemVersion"].ToString());
                    Helper.DictionaryCheckAssign(ref objSystemInformationData, "BaseBoardVersion", objMo["BaseBoardVersion"].ToString());
                }
            }

            return objSystemInformationData;
        }
    }
}
