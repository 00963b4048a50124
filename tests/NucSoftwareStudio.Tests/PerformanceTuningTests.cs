/*
 * Calls the PerformanceTuning WCF endpoint of the shared service and checks what it reads from and
 * sends to the emulated BIOS. Reads are compared with values from the default nuc-wmi.json the
 * fixture loads. Writes are checked as WMI journal lines that name the BIOS method and the command
 * it received. Each write test also passes a name or value that must be refused and expects false.
 */
using System.Collections.Generic;
using System.Linq;
using NucSoftwareStudioService.Wcf;
using PerformanceTuningLibrary;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    [Collection("service")]
    public class PerformanceTuningTests
    {
        private readonly ServiceFixture _service;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// channel to port 43568.
        /// </summary>
        private readonly IPerformanceTuningServiceContract _client =
            ServiceFixture.Client<IPerformanceTuningServiceContract>("http://localhost:43568/NssService/service/PerformanceTuning");

        public PerformanceTuningTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void PowerLevelsAreReadFromTheBios()
        {
            Assert.True(_client.GetPowerLevelControlSupported());
            var current = _client.GetCurrentPowerSettings();
            Assert.Equal(new[] { 28, 64, 28 }, new[] { current.PowerLimit1, current.PowerLimit2, current.PowerLimit1TimeWindow });
            var profiles = _client.GetSupportedPowerProfiles();
            Assert.Equal(new[] { "Quiet", "Balanced", "Performance" }, profiles.Select(p => p.Name).ToArray());
            // profiles[2] is Performance, whose PowerLimit2 differs from the current setting's 64.
            Assert.Equal(70, profiles[2].Settings.PowerLimit2);
        }

        [Fact]
        public void ApplyingAProfileSendsItsIndexAndAnUnknownNameIsRefused()
        {
            Assert.True(_client.ApplyBiosPowerProfile("Performance"));
            // ReadWmiJournal returns the whole journal file, so Contains would also match the same
            // command sent earlier in the fixture's lifetime. Performance is at index 2 of the
            // profile list.
            Assert.Contains("PowerLevelControl cmd=04020000", _service.ReadWmiJournal());
            Assert.False(_client.ApplyBiosPowerProfile("Turbo"));
        }

        [Fact]
        public void CustomPowerSettingsAreSentWithTheirValues()
        {
            Assert.True(_client.SetCustomPowerSetting(new PowerSetting { PowerLimit1 = 30, PowerLimit2 = 60, PowerLimit1TimeWindow = 28 }));
            Assert.Contains("PowerLevelControl cmd=051E3C1C", _service.ReadWmiJournal());
            // A setting with PowerLimit1 at 300 and the other limits unset must be refused.
            Assert.False(_client.SetCustomPowerSetting(new PowerSetting { PowerLimit1 = 300 }));
        }

        [Fact]
        public void FanSupportModesAndTypesAreReadFromTheBios()
        {
            Assert.True(_client.IsFanEcSupported());
            Assert.True(_client.IsFanProfilesSupported());
            Assert.Equal(new[] { "Quiet", "Balanced", "Performance", "Custom" }, _client.GetSupportedFanModes().ToArray());
            Assert.Equal("Balanced", _client.GetCurrentBiosFanModeName());
            Assert.Equal(new[] { "CPU", "System" }, _client.SupportedFanTypes().ToArray());
        }

        [Fact]
        public void FanModeAndFanOffAreSetByModeName()
        {
            Assert.True(_client.SetFanMode("Performance"));
            Assert.True(_client.SetFanOffConfiguration("Quiet", true));
            string journal = _service.ReadWmiJournal();
            Assert.Contains("FanControl cmd=04020000", journal);
            Assert.Contains("FanControl cmd=05000100", journal);
            // Names outside the four modes that GetSupportedFanModes lists are refused by both
            // setters.
            Assert.False(_client.SetFanMode("Silent"));
            Assert.False(_client.SetFanOffConfiguration("Silent", false));
        }

        [Fact]
        public void AFanProfileIsReadByModeName()
        {
            var profile = _client.GetFanProfileData("Quiet");
            Assert.Equal("Quiet", profile.Name);
            Assert.Equal(new[] { 40, 85, 0, 60 }, new[] { profile.MinTemperature, profile.MaxTemperature, profile.MinDutyCycle, profile.MaxDutyCycle });
            Assert.True(profile.FanOff);
            // For an unknown mode the service still returns a profile object, so reading Name does
            // not throw; only its Name is null.
            Assert.Null(_client.GetFanProfileData("Silent").Name);
        }

        [Fact]
        public void CustomFanCurvesAreSentPerFanTypeAndValue()
        {
            var settings = new FanControl.AllFanSettings
            {
                FanSettings = new List<FanProfile> { new FanProfile { Name = "System", MinTemperature = 30, MaxTemperature = 80, MinDutyCycle = 20, MaxDutyCycle = 90 } }
            };

            Assert.True(_client.SetFanCustom(settings));
            string journal = _service.ReadWmiJournal();
            // One FanControl command is expected for each of the System profile's four values.
            foreach (string command in new[] { "0801001E", "08010150", "08010214", "0801035A" })
                Assert.Contains("FanControl cmd=" + command, journal);
            // GPU is not among the fan types that SupportedFanTypes returns, so the same settings
            // are now refused.
            settings.FanSettings[0].Name = "GPU";
            Assert.False(_client.SetFanCustom(settings));
        }
    }
}
