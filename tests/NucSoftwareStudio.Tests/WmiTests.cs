/*
 * Drives the WMI wrappers against data prepared by WmiData and checks what they return and log.
 * The tests cover capability-report parsing, rejection of failed or short replies, command width
 * per method, BIOS string lookup, and method discovery. Each test calls WmiData.Use first, because
 * the settings are process-wide.
 */
using System.Linq;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.FeatureSupport.Wmi;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class WmiTests
    {
        /// <summary>
        /// The single reply is keyed by the command's hex bytes 01000000, with the reply bytes
        /// listed in decimal.
        /// </summary>
        private static string CapabilityReply(params byte[] bytes) =>
            "{ methods: { PlatformCapabilityReport: { cmdType: 'UInt32', replies: { '01000000': [" + string.Join(",", bytes) + "] } } } }";

        [Fact]
        public void PlatformCapabilityReportGivesTheSupportedFeatures()
        {
            // Each feature entry sits three bytes apart after a three-byte header. Entry 5
            // therefore starts at 18.
            var reply = new byte[51];
            reply[3 + 3 * 5] = 0x80;        // CpuPowerMode supported
            reply[3 + 3 * 5 + 1] = 0x09;    // Wmi and Usb
            // The expectations read 0x25 as its high nibble 2 (priority) and low nibble 5 (index).
            reply[3 + 3 * 5 + 2] = 0x25;    // priority 2, index 5
            // The top bit is clear, so this entry is left out and only one feature comes back.
            reply[3 + 3 * 6] = 0x7F;        // dGpuPowerMode: bits set but not the support bit
            WmiData.Use(CapabilityReply(reply));

            var feature = Assert.Single(PlatformCapabilityWmiControl.GetSupportedFeatures());

            Assert.Equal(FeatureType.CpuPowerMode, feature.Type);
            Assert.Equal(new[] { FeatureInterfaceType.Wmi, FeatureInterfaceType.Usb }, feature.SupportedInterfaces.ToArray());
            Assert.Equal(2, feature.PriorityLevel);
            Assert.Equal(5, feature.Index);
            Assert.Contains("PlatformCapabilityReport cmd=01000000", WmiData.ReadJournal());
        }

        [Fact]
        public void AFailedOrShortCapabilityReportGivesNoFeatures()
        {
            var failed = new byte[51];
            // A nonzero first byte yields no features, even though entry 0 carries the support
            // bit.
            failed[0] = 1;
            failed[3] = 0x80;
            WmiData.Use(CapabilityReply(failed));
            Assert.Empty(PlatformCapabilityWmiControl.GetSupportedFeatures());

            // A reply one byte shorter than 51 is rejected outright.
            var shortReply = new byte[50];
            shortReply[3] = 0x80;
            WmiData.Use(CapabilityReply(shortReply));
            Assert.Empty(PlatformCapabilityWmiControl.GetSupportedFeatures());
        }

        [Fact]
        public void WmiCallSendsTheCommandInTheWidthTheMethodDeclares()
        {
            WmiData.Use("{ methods: { Narrow: { cmdType: 'UInt32', replies: { '01020304': [7] } }, Wide: { cmdType: 'UInt64', replies: { '0102030405060708': [8, 9] } } } }");

            // Narrow declares UInt32, so only the first four of the eight bytes form the command
            // that matches 01020304.
            Assert.Equal(new byte[] { 7 }, NucSoftwareStudioService.WMI.WmiWrapper.WmiCall("Narrow", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
            Assert.Equal(new byte[] { 8, 9 }, NucSoftwareStudioService.WMI.WmiWrapper.WmiCall("Wide", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
            // Wide needs eight bytes, so four yield an empty reply.
            Assert.Empty(NucSoftwareStudioService.WMI.WmiWrapper.WmiCall("Wide", new byte[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void InfrastructureWmiWrapperCallsReadsTheBiosAndFindsMethods()
        {
            // The classes section supplies one MS_SystemInformation instance, which is where the
            // BIOS string is read from.
            WmiData.Use("{ classes: { MS_SystemInformation: [ { BIOSVersion: 'BIOS.0042' } ] }, methods: { Narrow: { cmdType: 'UInt32', replies: { '01020304': [7] } } } }");

            Assert.Equal(new byte[] { 7 }, Infrastructure.WMI.WmiWrapper.WmiCall("Narrow", new byte[] { 1, 2, 3, 4 }));
            // Two bytes are too few for a UInt32 command, so the reply is empty.
            Assert.Empty(Infrastructure.WMI.WmiWrapper.WmiCall("Narrow", new byte[] { 1, 2 }));
            Assert.Equal("BIOS.0042", Infrastructure.WMI.WmiWrapper.GetBiosString());
            Assert.True(Infrastructure.WMI.WmiWrapper.DoesWmiMethodExist("Narrow"));
            Assert.False(Infrastructure.WMI.WmiWrapper.DoesWmiMethodExist("Missing"));
        }
    }
}
