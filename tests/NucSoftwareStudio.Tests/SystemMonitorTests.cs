/*
 * Tests system monitoring two ways. SystemMonitorEndpointTests subscribes over net.tcp to the
 * shared service and checks one pushed callback of fan speeds and system data.
 * SystemMonitorReaderTests runs the library's readers in the test process, on JSON WMI data given
 * through WmiData.Use or on the real machine through OpenHardwareMonitor's Computer.
 * SystemMonitorCallback collects callbacks for both kinds and signals the waiting test.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using NucSoftwareStudioService.Wcf;
using OpenHardwareMonitor.Hardware;
using PerformanceTuningLibrary;
using SystemMonitorLibrary.Hardware;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class SystemMonitorCallback : ISystemMonitorCallbackContract
    {
        /// <summary>
        /// Fans grows with every callback, while Data keeps only the latest; Received stays set
        /// once any callback has arrived.
        /// </summary>
        public readonly List<FanSpeed> Fans = new List<FanSpeed>();
        public SystemMonitorData Data;
        public readonly ManualResetEventSlim Received = new ManualResetEventSlim();

        public void SystemMonitorDataCallback(List<FanSpeed> FanData, SystemMonitorData SystemData)
        {
            Fans.AddRange(FanData);
            Data = SystemData;
            Received.Set();
        }
    }

    [Collection("service")]
    public class SystemMonitorEndpointTests
    {
        /// <summary>
        /// Taking the fixture ties the class to the shared service, which xUnit starts before the
        /// test runs.
        /// </summary>
        public SystemMonitorEndpointTests(ServiceFixture service)
        {
        }

        [Fact]
        public void ASubscriberReceivesFanAndSystemData()
        {
            var callback = new SystemMonitorCallback();
            // The InstanceContext wraps the callback object so the service can call
            // SystemMonitorDataCallback on it; the binding runs without security.
            var client = new DuplexChannelFactory<ISystemMonitorServiceContract>(new InstanceContext(callback),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:43566/NssService/service/SystemMonitor").CreateChannel();

            client.Subscribe();

            // Waits up to 20 seconds for the first push.
            Assert.True(callback.Received.Wait(20000));
            Assert.Equal(new[] { "CPU:1850", "System:1200" }, callback.Fans.Select(f => f.Name + ":" + f.Speed).ToArray());
            var data = callback.Data;
            Assert.Equal("11th Gen Intel(R) Core(TM) i7-1165G7 @ 2.80GHz", data.ProcessorInformation["Name"]);
            Assert.True(data.ProcessorInformation.ContainsKey("CurrentUsage"));
            Assert.Equal("NUC11PHKi7C", data.SystemInformation["ProductName"]);
            Assert.Equal("1.7", data.SystemInformation["ECFirmwareVersion"]);
            Assert.Equal("False", data.BatteryInformation["IsBatterySupported"]);
            Assert.Equal("SSD-NVMe", data.StorageInformation.Single()["InterfaceType"]);
            Assert.Equal("Intel(R) Iris(R) Xe Graphics", data.IntegratedGpuInformation["Name"]);
            Assert.Equal("5", data.IntegratedGpuInformation["Usage"]);
            Assert.True(double.Parse(data.MemoryInformation["TotalMemory"], CultureInfo.InvariantCulture) > 0);
            ((ICommunicationObject)client).Abort();
        }
    }

    public class SystemMonitorReaderTests
    {
        [Fact]
        public void StorageUsageAndInterfaceTypeComeFromTheFixedDisksAndThePhysicalDisk()
        {
            // 53687091200 bytes is 50 GiB and 214748364800 is 200 GiB, so the expected usage is
            // (200 − 50) / 200 = 75 percent. The E: entry has DriveType 2 and is left out, leaving
            // a single drive.
            WmiData.Use(@"{ classes: {
                Win32_LogicalDisk: [ { Name: 'C:', VolumeName: 'OS', 'DriveType:UInt32': 3, 'FreeSpace:UInt64': 53687091200, 'Size:UInt64': 214748364800 },
                                     { Name: 'E:', VolumeName: 'Stick', 'DriveType:UInt32': 2, 'FreeSpace:UInt64': 1, 'Size:UInt64': 2 } ],
                MSFT_PhysicalDisk: [ { 'BusType:UInt16': 7, 'MediaType:UInt16': 4 }, { 'BusType:UInt16': 11, 'MediaType:UInt16': 3 } ] } }");

            var drive = Assert.Single(new SystemMonitorLibrary.Hardware.Storage.Storage().GetStorageInformation());

            // Name joins the drive letter and the volume name with a space.
            Assert.Equal("C: OS", drive["Name"]);
            Assert.Equal("50", drive["FreeSpace"]);
            Assert.Equal("200", drive["TotalSize"]);
            Assert.Equal("75", drive["Usage"]);
            Assert.Equal("HDD-SATA", drive["InterfaceType"]);

            // With a physical disk whose MediaType is 0, the drive is reported without any
            // InterfaceType key.
            WmiData.Use(@"{ classes: {
                Win32_LogicalDisk: [ { Name: 'C:', VolumeName: 'OS', 'DriveType:UInt32': 3, 'FreeSpace:UInt64': 1, 'Size:UInt64': 4 } ],
                MSFT_PhysicalDisk: [ { 'BusType:UInt16': 11, 'MediaType:UInt16': 0 } ] } }");
            Assert.False(new SystemMonitorLibrary.Hardware.Storage.Storage().GetStorageInformation().Single().ContainsKey("InterfaceType"));
        }

        [Fact]
        public void ASubscribeRightAfterCreationDeliversData()
        {
            // Uses the same nuc-wmi.json that the service runs on.
            WmiData.Use(File.ReadAllText(Path.Combine(ServiceFixture.Folder, "nuc-wmi.json")));
            var callback = new SystemMonitorCallback();
            var client = new SystemMonitorLibrary.Client.SystemMonitorLibraryClient(new Infrastructure.Logging.NssServiceLogger());

            // Subscribing right after construction must still deliver data within 20 seconds;
            // Subscribe(false) then unsubscribes.
            client.Subscribe(true, callback.SystemMonitorDataCallback);

            Assert.True(callback.Received.Wait(20000));
            client.Subscribe(false);
        }

        [Theory]
        [InlineData(2, "Plugged in")]
        [InlineData(11, "95 minutes")]
        public void BatteryRunTimeShowsPluggedInOnlyForChargingStates(int status, string runTime)
        {
            // Only BatteryStatus changes between the cases. A status of 2 yields Plugged in, and
            // 11 yields the EstimatedRunTime of 95 as minutes.
            WmiData.Use("{ classes: { Win32_Battery: [ { 'BatteryStatus:UInt16': " + status + ", 'EstimatedChargeRemaining:UInt16': 80, 'EstimatedRunTime:UInt32': 95 } ] } }");

            var battery = new SystemMonitorLibrary.Hardware.Battery.Battery().GetBatteryInformation();

            Assert.Equal(runTime, battery["EstimatedRunTime"]);
            Assert.Equal("80", battery["EstimatedChargeRemaining"]);
            Assert.Equal("True", battery["IsBatterySupported"]);
        }

        [Fact]
        public void WithoutABatteryOnlyItsSupportIsReported()
        {
            WmiData.Use("{ classes: { Win32_Battery: [] } }");

            var battery = new SystemMonitorLibrary.Hardware.Battery.Battery().GetBatteryInformation();

            // With an empty Win32_Battery list, the dictionary holds a single entry whose value is
            // False.
            Assert.Equal("False", Assert.Single(battery).Value);
        }

        [Fact]
        public void MemoryTotalIsUsedPlusAvailable()
        {
            var computer = new Computer { RAMEnabled = true };
            computer.Open();

            var memory = new SystemMonitorLibrary.Hardware.Memory.Memory(computer).GetMemoryInformation();

            double used = double.Parse(memory["UsedMemory"], CultureInfo.InvariantCulture);
            double available = double.Parse(memory["AvailableMemory"], CultureInfo.InvariantCulture);
            // Total is the sum rounded to two places; for example, 6.123 used and 9.456 available
            // give 15.58.
            Assert.Equal(System.Math.Round(used + available, 2), double.Parse(memory["TotalMemory"], CultureInfo.InvariantCulture));
            // MemTotal, on the first line of /proc/meminfo, is in kB, and two divisions by 1024
            // give GiB; for example, 16384000 kB is 15.625.
            double memTotal = double.Parse(File.ReadAllLines("/proc/meminfo")[0].Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)[1]) / 1024 / 1024;
            Assert.InRange(used + available, memTotal - 0.02, memTotal + 0.02);
        }

        [Fact]
        public void ProcessorTemperatureFallsBackToTheEmbeddedControllerOnlyForNssAndNf()
        {
            var computer = new Computer { CPUEnabled = true };
            computer.Open();
            // Both flags come from the real machine, and they select the assertions below, because
            // the expected values depend on whether those sensors exist.
            bool coreTemperatures = computer.Hardware.Single().Sensors.Any(s => s.SensorType == SensorType.Temperature && s.Name.Contains("CPU Core"));
            bool coreClocks = computer.Hardware.Single().Sensors.Any(s => s.SensorType == SensorType.Clock);
            // The EcReadWrite replies are keyed by command. One carries the given ecVersion and
            // the other 61, the temperature expected with ECVersion.NSS.
            string data(int ecVersion) => "{ classes: { Win32_Processor: [ { Name: 'Test CPU' } ] }, methods: { EcReadWrite: { cmdType: 'UInt32', replies: { '01000000': [0, " + ecVersion + "], '01100000': [0, 61] } } } }";

            WmiData.Use(data((int)ECVersion.NSS));
            var processor = new SystemMonitorLibrary.Hardware.Processor.Processor(computer).GetProcessorInformation();
            Assert.Equal("Test CPU", processor["Name"]);
            Assert.InRange(double.Parse(processor["CurrentUsage"], CultureInfo.InvariantCulture), 0, 100);
            if (!coreClocks)
                Assert.Equal(string.Empty, processor["CurrentClockSpeed"]);
            if (!coreTemperatures)
            {
                Assert.Equal("61", processor["CurrentTemperature"]);
                // With ECVersion.V1 the embedded-controller value is not used, and the temperature
                // is empty.
                WmiData.Use(data((int)ECVersion.V1));
                Assert.Equal(string.Empty, new SystemMonitorLibrary.Hardware.Processor.Processor(computer).GetProcessorInformation()["CurrentTemperature"]);
            }
        }
    }
}
