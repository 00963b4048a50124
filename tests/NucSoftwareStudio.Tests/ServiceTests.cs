/*
 * Exercises the running service's WCF endpoints: supported features, raw NUC LED BIOS calls, Alexa
 * light-bar settings and their persistence, and Alexa state effects. It also covers the fallback
 * to an older BIOS method, start without a writable registry, start and stop logging, and URI
 * conversion. Effects are checked at the end of the WMI journal, or in the part written after a
 * recorded length. Tests that restart on other data go back to the default start in a finally
 * block, because later tests share the same process.
 */
using System;
using System.IO;
using System.Linq;
using Alexa.Extensions;
using NssAlexaStateHandler;
using Newtonsoft.Json.Linq;
using NucSoftwareStudioService.FeatureSupport.Models;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.Utilities;
using NucSoftwareStudioService.Wcf;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void AppSettingsReturnsTheEmulatedFeatures()
        {
            var features = ServiceFixture.Client<IAppSettingsServiceContract>("http://localhost:43564/NssService/service/AppSettings").GetSupportedFeatures();

            Assert.Equal(new[] { FeatureType.ChassisLed, FeatureType.LightbarMultiColor, FeatureType.CpuPowerMode, FeatureType.FanPowerMode, FeatureType.SystemMonitor },
                features.Select(f => f.Type).ToArray());
            var chassis = features[0];
            Assert.Equal(new[] { FeatureInterfaceType.Wmi, FeatureInterfaceType.Arduino }, chassis.SupportedInterfaces.ToArray());
            Assert.Equal(1, chassis.PriorityLevel);
            Assert.Equal(1, chassis.Index);
            Assert.Equal(new[] { FeatureInterfaceType.Wmi, FeatureInterfaceType.Alexa }, features[1].SupportedInterfaces.ToArray());
        }

        [Fact]
        public void NucLedCommandInvokesTheBiosMethod()
        {
            var nucLed = ServiceFixture.Client<INucLedServiceContract>("http://localhost:43565/NssService/service/NucLed");

            byte[] reply = nucLed.LedCommand("PlatformCapabilityReport", new byte[] { 1, 0, 0, 0 });

            Assert.Equal(51, reply.Length);
            Assert.Contains("PlatformCapabilityReport cmd=01000000", _service.ReadWmiJournal());
            // An unknown BIOS method name yields an empty reply rather than a fault.
            Assert.Empty(nucLed.LedCommand("NoSuchMethod", new byte[] { 1, 0, 0, 0 }));
            Assert.True(nucLed.CheckConnectionHealth());
        }

        [Fact]
        public void AlexaSettingsRoundTripAndPersistAcrossAStart()
        {
            var settings = ServiceFixture.Client<IAlexaSettingsServiceContract>("http://localhost:43562/NssService/service/AlexaSettings");
            settings.SetLightBarState(true);
            settings.SetAlexaAnimationSettings(new AlexaAnimationSettings { Speed = 3, Brightness = 40, Direction = 1 });

            // SetLightBarState writes LedServiceSettings in the test folder. The Restart that
            // follows shows a new process loads the saved values.
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(ServiceFixture.Folder, "LedServiceSettings")));
            Assert.True((bool)saved["Enabled"]);
            _service.Restart();

            settings = ServiceFixture.Client<IAlexaSettingsServiceContract>("http://localhost:43562/NssService/service/AlexaSettings");
            Assert.True(settings.GetLightBarState());
            var animation = settings.GetAlexaAnimationSettings();
            Assert.Equal(new byte[] { 3, 40, 1 }, new[] { animation.Speed, animation.Brightness, animation.Direction });
            // Resets only the animation settings; the light bar stays enabled in
            // LedServiceSettings for later tests.
            settings.SetAlexaAnimationSettings(new AlexaAnimationSettings());
        }

        [Fact]
        public void AlexaStateSendsTheMappedEffectOnlyWhileEnabled()
        {
            var settings = ServiceFixture.Client<IAlexaSettingsServiceContract>("http://localhost:43562/NssService/service/AlexaSettings");
            var state = new AlexaStateManager();
            // Starts from default animation settings, so the commands below do not depend on
            // values an earlier test saved, such as the 3, 40, 1 above.
            settings.SetAlexaAnimationSettings(new AlexaAnimationSettings());

            settings.SetLightBarState(true);
            state.SetAlexaState(AlexaState.ThinkingBegin);
            Assert.EndsWith("AlexaLedControl cmd=0105066403000000 reply=00", _service.ReadWmiJournal().Trim());
            for (int i = 0; i < 5; i++)
            {
                // The voice-assistant app may report a state right after it creates the handler.
                string before = _service.ReadWmiJournal();
                // Each round creates a new handler and reports a state at once. Only the journal
                // text written during that round is checked.
                new AlexaStateHandler().OnStateChangedAsync(AlexaState.ListeningBegin).Wait();
                Assert.EndsWith("AlexaLedControl cmd=0102066403000000 reply=00", _service.ReadWmiJournal().Substring(before.Length).Trim());
            }

            settings.SetLightBarState(false);
            // Turning the light bar off itself writes an AlexaLedControl command. After that, a
            // state change must add no AlexaLedControl line at all.
            Assert.EndsWith("AlexaLedControl cmd=0101056403000000 reply=00", _service.ReadWmiJournal().Trim());
            string journal = _service.ReadWmiJournal();
            state.SetAlexaState(AlexaState.SpeakingBegin);
            Assert.DoesNotContain("AlexaLedControl", _service.ReadWmiJournal().Substring(journal.Length));
            state.CloseConnection();
        }

        [Fact]
        public void AlexaStateFallsBackToTheLegacyBiosMethod()
        {
            // The edited data moves the AlexaLedControl method entry to
            // PlatformConfigurationAccessV2. The service then finds only the older method and must
            // send the same command through it.
            _service.RestartWithData(data =>
            {
                var methods = (JObject)data["methods"];
                methods["PlatformConfigurationAccessV2"] = methods["AlexaLedControl"];
                methods.Remove("AlexaLedControl");
            });
            try
            {
                ServiceFixture.Client<IAlexaSettingsServiceContract>("http://localhost:43562/NssService/service/AlexaSettings").SetLightBarState(true);
                new AlexaStateManager().SetAlexaState(AlexaState.ListeningBegin);

                Assert.EndsWith("PlatformConfigurationAccessV2 cmd=0102066403000000 reply=00", _service.ReadWmiJournal().Trim());
            }
            finally
            {
                // Restart without data goes back to the shipped nuc-wmi.json.
                _service.Restart();
            }
        }

        [Fact]
        public void WithoutAWritableRegistryTheOtherEndpointsStillOpen()
        {
            _service.Stop();
            try
            {
                // /dev/null is a file, so no registry folder can exist under it; Start then waits
                // only for the ports other than 43563.
                _service.Start(registry: "/dev/null/registry");

                Assert.NotEmpty(ServiceFixture.Client<IAppSettingsServiceContract>("http://localhost:43564/NssService/service/AppSettings").GetSupportedFeatures());
            }
            finally
            {
                _service.Restart();
            }
        }

        [Fact]
        public void StartAndStopAreLogged()
        {
            string[] before = Directory.GetFiles(_service.EventLogFolder, "*.log", SearchOption.AllDirectories);
            _service.Restart();

            // Keeps only files created by this restart, ordered by their numeric names, so the
            // start entries can be told apart from the stop entries.
            var entries = Directory.GetFiles(_service.EventLogFolder, "*.log", SearchOption.AllDirectories).Except(before)
                .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f))).Select(File.ReadAllText).ToList();
            Assert.Contains(entries, e => e.Contains("Stopping NSS Service"));
            // Entries from the start onward must contain no line reading EntryType: 1, the value
            // of EventLogEntryType.Error.
            int started = entries.FindIndex(e => e.Contains("Starting NSS Service"));
            Assert.True(started >= 0);
            // Mono aborts a monitor read still running as the old process exits; the new start logs no error.
            Assert.DoesNotContain(entries.Skip(started), e => e.Split('\n').Contains("EntryType: 1"));
        }

        [Fact]
        public void ConvertUriChangesTheSchemeAndDropsThePortForNamedPipes()
        {
            // The net.tcp form keeps host and port, while the net.pipe form keeps host and path
            // but drops the port.
            Assert.Equal("net.tcp://localhost:43566/NssService/service/SystemMonitor", UrlUtil.ConvertUri(WcfConstants.SYSTEM_MONITOR_SERVICE_URI, ConvType.N_TCP));
            Assert.Equal("net.pipe://localhost/NssService/service/SystemMonitor", UrlUtil.ConvertUri(WcfConstants.SYSTEM_MONITOR_SERVICE_URI, ConvType.N_PIPE));
        }
    }
}
