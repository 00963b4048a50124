/*
 * Checks that Alexa state changes and the light-bar switch reach the HID light bar through the
 * shared running service, and that the HID library reports the emulated bar's firmware version.
 * The Alexa test writes a saved-settings file and restarts the service so it starts with those
 * settings. Afterwards it removes the file and restarts again, so later tests in the collection
 * see the defaults.
 */
using System.IO;
using Alexa.Extensions;
using NssAlexaStateHandler;
using HidDeviceAccessLibrary;
using NucSoftwareStudioService.Wcf;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    [Collection("service")]
    public class LightBarTests
    {
        private readonly ServiceFixture _service;

        public LightBarTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void AlexaStateReachesTheUsbLightBar()
        {
            // The settings are written before Restart so the starting service picks them up. With
            // this LedInterface value the effects are checked in the HID journal rather than the
            // WMI one.
            File.WriteAllText(Path.Combine(ServiceFixture.Folder, "LedServiceSettings"),
                "{\"Enabled\":true,\"LedInterface\":3,\"AlexaAnimationSettings\":{\"Speed\":5,\"Brightness\":80,\"Direction\":2}}");
            _service.Restart();
            try
            {
                new AlexaStateManager().SetAlexaState(AlexaState.SpeakingBegin);
                Assert.EndsWith("00 08 02 06 05 50 00 02 00", File.ReadAllText(_service.HidJournal).Trim());

                ServiceFixture.Client<IAlexaSettingsServiceContract>("http://localhost:43562/NssService/service/AlexaSettings").SetLightBarState(false);
                Assert.EndsWith("00 08 01 01 0B 02 00 03 00", File.ReadAllText(_service.HidJournal).Trim());
            }
            finally
            {
                File.Delete(Path.Combine(ServiceFixture.Folder, "LedServiceSettings"));
                _service.Restart();
            }
        }

        [Fact]
        public void FirmwareVersionIsTheOneTheLightBarReports()
        {
            // Result blocks until the firmware query task completes.
            var version = HidDeviceAccess.GetHidDeviceAccessInstance.GetFwVerison().Result;

            Assert.Equal(new uint[] { 1, 4, 2, 0 }, new[] { version.HighVer, version.LowVer, version.TestVer, version.CustomVer });
        }
    }
}
