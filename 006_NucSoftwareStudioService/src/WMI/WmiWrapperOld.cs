/*
 * Invokes methods of the CISD_WMI class in the root\WMI namespace and extracts a byte array from
 * the output. WmiCall fills the method's Cmd parameter from the leading bytes of Parameters,
 * invokes the method on the first instance returned, and passes the output to ParseResults.
 * ParseResults looks for a Data property holding an embedded object and returns that object's
 * Bytes value. Failures are logged when a logger is supplied and become an empty array.
 * DoesWmiMethodExist uses the same class lookup to test whether a method name can be resolved.
 */
using Infrastructure.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace NucSoftwareStudioService.WMI
{
    /// <summary>
    /// Handles communication with WMI.
    /// </summary>
    internal static class WmiWrapperOld
    {
        #region Constants

        /// <summary>
        /// Scope and class path shared by WmiCall and DoesWmiMethodExist.
        /// </summary>
        private const string WMI_SCOPE = @"root\WMI";
        private const string WMI_PATH = "CISD_WMI";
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

        public const byte FEATURE_CAPABILITY_QUERY = 0x01;
        public const byte NO_ERROR = 0x00;

        #endregion Constants

        #region Public Methods

        /// <summary>
        /// Makes a WMI method call. Returns byte[0] if there was an exception.
        /// </summary>
        /// <param name="CommandName">Method name of the call in WMI.</param>
        /// <param name="Parameters">Data to send to WMI.</param>
        /// <param name="logger">Logger associated with the WmiServiceClient.</param>
        /// <returns>Returns results from WMI call.</returns>
        public static byte[] WmiCall(string CommandName, byte[] Parameters, NssServiceLogger logger = null)
        {
            ManagementClass mClass = null;
            try
            {
                ConnectionOptions wmiServerConnection = new ConnectionOptions();
                ManagementScope wmiServerScope = new ManagementScope(WMI_SCOPE, wmiServerConnection);
                ManagementPath wmiPathName = new ManagementPath(WMI_PATH);
                mClass = new ManagementClass(wmiServerScope, wmiPathName, null);
                // Indexing Methods by an unknown name throws, which the catch below turns into an
                // empty result.
                ManagementBaseObject inParams = mClass.Methods[CommandName].InParameters;

                // The width of Cmd comes from WMI metadata: UInt32 reads the first four bytes of
                // Parameters and UInt64 the first eight, in the machine's byte order, e.g.
                // {0x01,0,0,0} gives 1. Too few bytes makes BitConverter throw, and any other CIM
                // type leaves Cmd unset.
                if (inParams.Properties[WMI_METHOD_COMMAND_NAME].Type.Equals(CimType.UInt32))
                {
                    inParams[WMI_METHOD_COMMAND_NAME] = BitConverter.ToUInt32(Parameters, 0);
                }
                else if (inParams.Properties[WMI_METHOD_COMMAND_NAME].Type.Equals(CimType.UInt64))
                {
                    inParams[WMI_METHOD_COMMAND_NAME] = BitConverter.ToUInt64(Parameters, 0);
                }

                // The return inside the loop means only the first instance is invoked; with no
                // instances the loop ends and an empty array is returned.
                using (ManagementObjectCollection instances = mClass.GetInstances())
                foreach (ManagementObject instance in instances.OfType<ManagementObject>())
                {
                    // The using blocks dispose the instance and the output object even though the
                    // method returns from inside them.
                    using (instance)
                    using (ManagementBaseObject methodOutput = instance.InvokeMethod(CommandName, inParams, null))
                        return ParseResults(methodOutput);
                }
            }
            catch (Exception e)
            {
                // The logger is optional; without one a failure leaves no trace besides the empty
                // result.
                logger?.Log(e.Message, LogEventId.WARNING_WMI_CALL_FAILED, EventLogEntryType.Error);
            }
            finally
            {
                // Runs after the return inside the loop as well as after a caught exception.
                mClass.Dispose();
            }

            // Reached after a caught exception or when the class had no instances.
            return new byte[0];
        }

        /// <summary>
        /// Parses results retrieved from WmiCall.
        /// </summary>
        /// <param name="results">Ouptut from invoking a method call.</param>
        /// <returns>byte[] containing results.</returns>
        public static byte[] ParseResults(ManagementBaseObject results)
        {
            // Only the first property named Data is examined; names are compared exactly.
            foreach (PropertyData data in results.Properties)
            {
                if (data.Name.Equals(WMI_RESULT_DATA_KEY))
                {
                    foreach (PropertyData wmiPropertyData in ((ManagementBaseObject)data.Value).Properties)
                    {
                        if (wmiPropertyData.Name.Equals(WMI_RESULT_BYTES_KEY))
                        {
                            // Only an actual byte[] is returned; a Bytes value of any other type
                            // yields an empty array.
                            if (wmiPropertyData.Value.GetType() == typeof(byte[]))
                            {
                                return (byte[])wmiPropertyData.Value;
                            }
                            else
                            {
                                return new byte[0];
                            }
                        }
                    }

                    // Data was present but held no Bytes property.
                    return new byte[0];
                }
            }
            return new byte[0];
        }

        /// <summary>
        /// Determines if a WMI method exists.
        /// </summary>
        /// <param name="CommandName">Name of the method in WMI.</param>
        /// <returns>True if an exception was not thrown. False otherwise.</returns>
        public static bool DoesWmiMethodExist(string CommandName)
        {
            ManagementClass mClass = null;
            try
            {
                ConnectionOptions wmiServerConnection = new ConnectionOptions();
                ManagementScope wmiServerScope = new ManagementScope(WMI_SCOPE, wmiServerConnection);
                ManagementPath wmiPathName = new ManagementPath(WMI_PATH);
                mClass = new ManagementClass(wmiServerScope, wmiPathName, null);
                // The value is discarded; the lookup only has to succeed. A failure to reach WMI
                // at all also throws, so false covers that case too.
                _ = mClass.Methods[CommandName].InParameters;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                mClass.Dispose();
            }
        }

        #endregion Public Methods
    }
}
