/*
 * Runs the service under mono-service from the test folder as one process shared by every class in
 * the "service" collection. Environment variables redirect the emulated BIOS data, the WMI and HID
 * journals and the event log. Start blocks until the service's TCP ports accept connections, and
 * Stop sends SIGTERM and waits for port 43564 to close. Restart chains the two, and
 * RestartWithData does so on an edited copy of nuc-wmi.json.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    /// <summary>
    /// Runs NucSoftwareStudioService.exe from the test folder under mono-service, as the README
    /// starts it, on the emulated NUC; the BIOS journal and the event log go to a fresh temp folder.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The folder name holds a new GUID, so journals and the event log start empty for each
        /// fixture.
        /// </summary>
        public readonly string Temp = Path.Combine(Path.GetTempPath(), "nss-service-" + Guid.NewGuid().ToString("N"));
        private Process _process;
        public readonly SerialController Serial;

        public ServiceFixture()
        {
            Directory.CreateDirectory(Temp);
            File.Delete(Path.Combine(Folder, "LedServiceSettings"));
            Serial = new SerialController(Folder);
            Start();
        }

        public string WmiJournal => Path.Combine(Temp, "wmi-journal.log");
        public string HidJournal => Path.Combine(Temp, "hid-journal.log");
        public string EventLogFolder => Path.Combine(Temp, "eventlog");

        public string ReadWmiJournal() => File.Exists(WmiJournal) ? File.ReadAllText(WmiJournal) : string.Empty;

        /// <summary>Starts the service, with another WMI data file or registry folder if given, and waits for its endpoints.</summary>
        public void Start(string wmiData = null, string registry = null)
        {
            // -l: puts mono-service's lock file in this fixture's temp folder.
            var start = new ProcessStartInfo("mono-service", $"--debug -l:{Path.Combine(Temp, "nss.lock")} NucSoftwareStudioService.exe")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false
            };
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + EventLogFolder;
            start.EnvironmentVariables["NSS_WMI_JOURNAL"] = WmiJournal;
            start.EnvironmentVariables["NSS_HID_JOURNAL"] = HidJournal;
            // RestartWithData passes its edited copy here; null selects the shipped nuc-wmi.json.
            start.EnvironmentVariables["NSS_WMI_DATA"] = wmiData ?? Path.Combine(Folder, "nuc-wmi.json");
            start.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Folder, "libptyioctl.so");
            if (registry != null)
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            _process = Process.Start(start);
            // With a replacement registry path, port 43563 is left out of the wait; the registry
            // test expects only the other endpoints to open.
            foreach (int port in registry == null ? new[] { 43564, 43566, 43568, 43563, 43567 } : new[] { 43564, 43566, 43568, 43567 })
                WaitForPort(port);
        }

        /// <summary>Ends the service with SIGTERM, as `kill` does, so OnStop runs.</summary>
        public void Stop()
        {
            Process.Start("kill", "-TERM " + _process.Id).WaitForExit();
            _process.WaitForExit(20000);
            // Polls for up to about ten seconds until port 43564 refuses connections, so the next
            // Start cannot mistake the old process's listener for the new one.
            for (int i = 0; i < 100 && PortOpen(43564); i++)
                Thread.Sleep(100);
        }

        public void Restart(string wmiData = null)
        {
            Stop();
            Start(wmiData);
        }

        /// <summary>Restarts the service on a copy of the emulated NUC's data that the test edits.</summary>
        public void RestartWithData(Action<JObject> edit)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(Folder, "nuc-wmi.json")));
            edit(data);
            string edited = Path.Combine(Temp, "edited-wmi.json");
            File.WriteAllText(edited, data.ToString());
            Restart(edited);
        }

        public static T Client<T>(string address)
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), address).CreateChannel();
        }

        private static void WaitForPort(int port)
        {
            // Gives up after about 30 seconds, 300 tries 100 ms apart, with TimeoutException.
            for (int i = 0; i < 300; i++)
            {
                if (PortOpen(port))
                    return;
                Thread.Sleep(100);
            }
            throw new TimeoutException("The service did not open port " + port);
        }

        private static bool PortOpen(int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!_process.HasExited)
                Stop();
            Serial.Dispose();
        }
    }

    /// <summary>
    /// Makes xUnit create one ServiceFixture for all classes marked [Collection("service")] and
    /// dispose it after the last of them.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
