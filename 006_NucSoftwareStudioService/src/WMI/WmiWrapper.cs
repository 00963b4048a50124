/*
 * Calls methods on the WMI class CISD_WMI in the root\WMI namespace and extracts a byte array from
 * the reply. WmiCall packs the leading parameter bytes into the method's Cmd argument, invokes the
 * method on the first instance found, and hands the result to ParseResults. DoesWmiMethodExist
 * only checks whether a method name resolves on the class. Failures caught in either method end as
 * an empty array or false.
 */
using System;
using System.Linq;
using System.Management;
using Infrastructure.Logging;

namespace NucSoftwareStudioService.WMI 
{
    static class WmiWrapper
    {
        #region Constants
        private const string WMI_SCOPE = @"root\WMI";
        private const string WMI_PATH = "CISD_WMI";
        private const string WMI_METHOD_COMMAND_NAME = "Cmd";
        private const string WMI_RESULT_DATA_KEY = "Data";
        private const string WMI_RESULT_BYTES_KEY = "Bytes";

        public const string ALEXA_LED_CONTROL_METHOD = "AlexaLedControl";
        public const string ALEXA_LED_CONTROL_METHOD_LEGACY = "PlatformConfigurationAccessV2";
        public const byte ALEXA_LED_CONTROL_FUNCTION = 0x01;

        public const string PLATFORM_CAPABILITY_REPORT_NAME = "PlatformCapabilityReport";
        public const int PLATFORM_CAPABILITY_RESULTS_LENGTH = 51;
        public const int LIGHTBAR_INDEX = 16;
        public const int WMI_INDEX = 00;
        public const int USB_INDEX = 03;
        public const int ALEXA_INDEX = 06;
        public const byte FEATURE_CAPABILITY_QUERY = 0x01;

        public const byte NO_ERROR = 0x00;
        #endregion

        public static byte[] WmiCall(string CommandName, byte[] Parameters, NssServiceLogger logger = null)
        {
            ManagementClass mc = null;

            try
            {
                ConnectionOptions connOptions = new ConnectionOptions();
                ManagementScope scope = new ManagementScope(WMI_SCOPE, connOptions);

                ManagementPath path = new ManagementPath(WMI_PATH);
                mc = new ManagementClass(scope, path, null);

                // Looking up a method name the class lacks throws; the catch below logs it, and an
                // empty array is returned.
                ManagementBaseObject inParams = mc.Methods[CommandName].InParameters;

                // The Cmd argument's declared CIM type decides how many bytes are read: four for
                // UInt32, eight for UInt64, in the machine's byte order. On a little-endian
                // machine, bytes 01 02 03 04 read as UInt32 give 0x04030201. Parameters shorter
                // than that width make BitConverter throw, which ends in the catch. Any other CIM
                // type leaves Cmd unset.
                if (inParams.Properties[WMI_METHOD_COMMAND_NAME].Type.Equals(CimType.UInt32))
                {
                    inParams[WMI_METHOD_COMMAND_NAME] = BitConverter.ToUInt32(Parameters, 0);
                }
                else if (inParams.Properties[WMI_METHOD_COMMAND_NAME].Type.Equals(CimType.UInt64))
                {
                    inParams[WMI_METHOD_COMMAND_NAME] = BitConverter.ToUInt64(Parameters, 0);
                }

                // Only the first instance is used, because the method returns from inside the
                // loop. With no instances, control falls through to the empty array.
                using (var instances = mc.GetInstances())
                foreach (var instance in instances.OfType<ManagementObject>())
                {
                    using (instance)
                    using (var results = instance.InvokeMethod(CommandName, inParams, null))
                        return ParseResults(results);
                }
            }
            catch (Exception x)
            {
                // The logger is optional, so a failed call made without one is not logged.
                logger?.Log(x.Message, LogEventId.ErrorWmiCall, System.Diagnostics.EventLogEntryType.Error);
            }
            finally
            {
                mc.Dispose();
            }

            return new byte[0];
        }

        public static byte[] ParseResults(ManagementBaseObject results)
        {
            // Looks for an output property named Data holding an embedded object, then for its
            // Bytes property. Only a byte[] value is returned; every miss along the way gives an
            // empty array.
            foreach (var systemProperty in results.Properties)
            {
                if (systemProperty.Name.Equals(WMI_RESULT_DATA_KEY))
                {
                    var dataSet = systemProperty.Value as ManagementBaseObject;
                    foreach(var set in dataSet.Properties)
                    {
                        if (set.Name.Equals(WMI_RESULT_BYTES_KEY))
                        {
                            if(set.Value.GetType() == typeof(byte[]))
                            {
                                return set.Value as byte[];
                            }
                            return new byte[0];
                        }
                    }
                    //We couldn't find the parameters within the response, return an empty byte array
                    return new byte[0];
                }
            }

            //We couldn't find the response, return an empty byte array
            return new byte[0];
        }

        public static bool DoesWmiMethodExist(string CommandName)
        {
            ManagementClass mc = null;

            try
            {
                ConnectionOptions connOptions = new ConnectionOptions();
                ManagementScope scope = new ManagementScope(WMI_SCOPE, connOptions);

                ManagementPath path = new ManagementPath(WMI_PATH);
                mc = new ManagementClass(scope, path, null);

                // Only the lookup counts: it throws when the name is not on the class, and that
                // exception, like any connection failure, turns into false.
                ManagementBaseObject inParams = mc.Methods[CommandName].InParameters;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                mc.Dispose();
            }
        }
    }
}
