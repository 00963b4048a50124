/*
 * Calls methods of a driver-provided WMI class under root\WMI and reads BIOS information from the
 * same namespace. WmiCall serializes access with a shared lock, packs the first four parameter
 * bytes into the method's single command argument, invokes the method on the first instance of the
 * class and unwraps the returned byte payload through ParseResult. WmiCall logs failures and
 * returns an empty array, GetBiosString returns an empty string on failure, and DoesWmiMethodExist
 * reports false when the method lookup throws, so callers must treat empty results as failure.
 */
using System;
using System.Linq;
using System.Management;
using Infrastructure.Logging;

namespace Infrastructure.WMI
{
    /// <summary>
    /// The class provides a wrapper around the underlying WMI interface
    /// </summary>
    public static class WmiWrapper
    {
        // object for locking for thread safety 
        private static object wmiLock = new object();

        // well known strings defined by the driver
        private const string WMI_SCOPE = @"root\WMI";
        /// <summary>
        /// Class, argument and output property names exposed by the driver's WMI class; WmiCall and
        /// ParseResult only work when these match exactly.
        /// </summary>
        private const string CISD_WMI_PATH = "CISD_WMI";
        private const string WMI_METHOD_COMMAND_NAME = "Cmd";
        private const string WMI_RESULT_DATA_KEY = "Data";
        private const string WMI_RESULT_BYTES_KEY = "Bytes";
        public const string ALEXA_LED_CONTROL_METHOD = "AlexaLedControl";
        public const string ALEXA_LED_CONTROL_METHOD_LEGACY = "PlatformConfigurationAccessV2";
        public const byte ALEXA_LED_CONTROL_FUNCTION = 1;
        public const string PLATFORM_CAPABILITY_REPORT_NAME = "PlatformCapabilityReport";
        public const int PLATFORM_CAPABILITY_RESULTS_LENGTH = 51;
        public const int LIGHTBAR_INDEX = 16;
        public const int WMI_INDEX = 0;
        public const int USB_INDEX = 3;
        public const int ALEXA_INDEX = 6;
        public const byte FEATURE_CAPABILITY_QUERY = 1;
        public const byte NO_ERROR = 0;

        // Query
        private const string SYSTEM_INFORMATION_QUERY = "SELECT * FROM MS_SystemInformation";

        // Keys
        private const string BIOS_VERSION_KEY = "BIOSVersion";

        /// <summary>
        /// Runs CommandName with Parameters packed into one uint argument and returns the payload
        /// bytes, or an empty array on failure or when no instance exists. Example: Parameters
        /// {1,0,0,0} becomes Cmd = 1 on a little-endian machine; bytes past the fourth are ignored,
        /// and fewer than four bytes throw, which is caught and logged.
        /// </summary>
        public static byte[] WmiCall(string CommandName, byte[] Parameters, NssServiceLogger logger = null)
        {
            // The lock lets only one caller perform a WMI round trip at a time.
            lock (wmiLock)
            {
                object[] wmicommand = new object[1];
                ManagementClass cisdWmi_klass = null;

                try
                {
                    wmicommand[0] = System.BitConverter.ToUInt32(Parameters, 0);

                    ConnectionOptions cisdWmi_conn = new ConnectionOptions();
                    ManagementScope scope = new ManagementScope(WMI_SCOPE, cisdWmi_conn);
                    ManagementPath path = new ManagementPath(CISD_WMI_PATH);
                    cisdWmi_klass = new ManagementClass(scope, path, null);

                    // Indexing Methods with an unknown name throws, so a missing method ends in
                    // the catch block and an empty result.
                    ManagementBaseObject inParams = cisdWmi_klass.Methods[CommandName].InParameters;
                    inParams[WMI_METHOD_COMMAND_NAME] = (uint)wmicommand[0];

                    // Only the first instance is used: the return inside the loop exits after one
                    // invocation, and with no instances control falls through to the empty array.
                    using (ManagementObjectCollection instances = cisdWmi_klass.GetInstances())
                    foreach (ManagementObject cisdWmi_manObj in instances.OfType<ManagementObject>())
                    {
                        using (cisdWmi_manObj)
                        using (ManagementBaseObject result = cisdWmi_manObj.InvokeMethod(CommandName, inParams, null))
                            return ParseResult(result);
                    }
                }
                catch (Exception ex)
                {
                    // The logger is optional; without one the failure leaves no trace.
                    logger?.Log(ex.Message, LogEventId.ErrorWmiCall, System.Diagnostics.EventLogEntryType.Error);
                }
                finally
                {
                    // Disposed here because the class may have been created before an exception
                    // was thrown.
                    cisdWmi_klass?.Dispose();
                }
            }
            return new byte[0];
        }

        /// <summary>
        /// Parses the results into an a byte array of results
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>a byte array of result values</returns>
        private static byte[] ParseResult(ManagementBaseObject result)
        {
            // The expected output has a Data property holding an embedded object whose Bytes
            // property carries the payload; any other shape yields an empty array.
            foreach (var prop in result.Properties)
            {
                if (prop.Name.Equals(WMI_RESULT_DATA_KEY))
                {
                    ManagementBaseObject property = (ManagementBaseObject)prop.Value;

                    foreach (PropertyData data in property.Properties)
                    {
                        if (data.Name.Equals(WMI_RESULT_BYTES_KEY))
                        {
                            // A Bytes value of another type is not converted and gives an empty
                            // array.
                            if(data.Value.GetType() == typeof(byte[]))
                            {
                                return (byte[])data.Value;
                            }

                            return new byte[0];
                        }
                    }

                    // this is probably to an invalid method
                    return new byte[0];
                }
            }

            // this is probably to an invalid ID
            return new byte[0];
        }

        /// <summary>
        /// Return the BIOS version from WMI
        /// </summary>
        public static string GetBiosString()
        {
            try
            {
                // Returns the first row's BIOSVersion; an empty string means the query failed or
                // returned no rows.
                using (ManagementObjectSearcher objWmiQuery = new ManagementObjectSearcher(WMI_SCOPE, SYSTEM_INFORMATION_QUERY))
                {
                    foreach (ManagementObject cisdWmi_manObj in objWmiQuery.Get().OfType<ManagementObject>())
                    {
                        return cisdWmi_manObj[BIOS_VERSION_KEY].ToString();
                    }

                }
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// Determine if a  WMI method exists 
        /// </summary>
        /// <param name="CommandName">the WMI function name to check</param>
        /// <returns>true if the function is found, false if not</returns>
        public static bool DoesWmiMethodExist(string CommandName)
        {
            ManagementClass cisdWmi_klass = null;

            try
            {
                ConnectionOptions cisdWmi_conn = new ConnectionOptions();
                ManagementScope scope = new ManagementScope(WMI_SCOPE, cisdWmi_conn);
                ManagementPath path = new ManagementPath(CISD_WMI_PATH);
                cisdWmi_klass = new ManagementClass(scope, path, null);

                // Only the method lookup is attempted and nothing is invoked, so a successful
                // lookup alone returns true.
                ManagementBaseObject inParams = cisdWmi_klass.Methods[CommandName].InParameters;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                cisdWmi_klass.Dispose();
            }
        }
    }
}
