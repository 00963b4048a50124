/*
 * Tests the LED controller path end to end. The Arduino tests call the running service's WCF
 * endpoint, which drives the emulated serial controller, then compare the state read back and the
 * serial journal with what each call should send. They share one service through the "service"
 * collection, so tests reset the patterns before relying on them, and the test that swaps the WMI
 * data restores it in finally. The SerialDeviceAccess test drives the library directly on a
 * controller of its own in a temporary folder. The mock test drives the in-memory
 * SerialDeviceAccessMock with no device at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.Wcf;
using SerialDeviceAccessLibrary;
using Xunit;
using LedPattern = NucSoftwareStudioService.LedControl.Models.LedPattern;

namespace NucSoftwareStudio.Tests
{
    [Collection("service")]
    public class ArduinoTests
    {
        private readonly ServiceFixture _service;
        private readonly IArduinoServiceContract _arduino = ServiceFixture.Client<IArduinoServiceContract>("http://localhost:43567/NssService/service/Arduino");

        public ArduinoTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Renders each channel as its letter, pattern index and palette joined by slashes, then V
        /// brightness, R rainbow and D speed, e.g. B2:120,V3,R0,D4, using the controller's own
        /// command letters.
        /// </summary>
        private static string Show(NucSoftwareStudioService.LedControl.Models.LedStatus status) =>
            string.Join(" ", status.LedPatternList.Select(p => $"{(char)p.Channel}{p.PatternIndex}:{string.Join("/", p.Palette)},V{p.MaxBrightness},R{p.RainBow},D{p.Speed}"));

        [Fact]
        public void SingleAndThreeColourPatternsAreSetAndReadBack()
        {
            _arduino.ArdCommand("RESET_ALL_PATTERN");
            _arduino.SetLedPattern(new List<LedPattern>
            {
                new LedPattern((byte)'B', 2, 120, 3, 0, 4),
                new LedPattern((byte)'C', 6, 10, 20, 30, 2, 3)
            });

            string shown = Show(_arduino.GetCurrentPatterns());

            Assert.Contains("B2:120,V3,R0,D4", shown);
            Assert.Contains("C6:10/20/30,V2,R255,D3", shown);
            // Channel A was not set, so it must still show the values the stub controller's Reset
            // gives: pattern 1, colour 0, brightness 5, rainbow 1, speed 1.
            Assert.StartsWith("A1:0,V5,R1,D1", shown);
        }

        [Fact]
        public void PatternEightDrivesAllChannelsAndPatternNineLeavesChannelA()
        {
            _arduino.ArdCommand("RESET_ALL_PATTERN");
            _arduino.SetLedPattern(new List<LedPattern> { new LedPattern((byte)'A', 8, 4) });
            // Pattern 8 set on A alone must show on every channel, each with no palette and 255
            // for rainbow and speed.
            Assert.Equal("A8:,V4,R255,D255 B8:,V4,R255,D255 C8:,V4,R255,D255 D8:,V4,R255,D255", Show(_arduino.GetCurrentPatterns()));

            _arduino.SetLedPattern(new List<LedPattern> { new LedPattern((byte)'B', 9, 50, 5, 1) });
            Assert.Equal(new byte[] { 1, 9, 9, 9 }, _arduino.GetCurrentPatterns().LedPatternList.Select(p => p.PatternIndex).ToArray());
            // Traced through the controller from 8,8,8,8: AP1 leaves pattern 8 and puts all four
            // on 1; AP9 puts A on 1 and B to D on 9; BP9 keeps that; C2:50 sets colour C2. Line
            // endings are normalised so the check holds on either platform.
            Assert.Contains("AP1\nAP9\nBP9\nC2:50\n", _service.Serial.ReadJournal().Replace(Environment.NewLine, "\n"));
        }

        [Fact]
        public void CommandsReachTheController()
        {
            _arduino.ArdCommand("DISABLE_ALL");
            Assert.Equal(BntStatus.Off, _arduino.GetCurrentPatterns().ButtonStatus);
            _arduino.ArdCommand("ENABLE_ALL");
            Assert.Equal(BntStatus.On, _arduino.GetCurrentPatterns().ButtonStatus);
            _arduino.SetLedPattern(new List<LedPattern> { new LedPattern((byte)'D', 3, 7, 2, 1, 2) });
            _arduino.ArdCommand("RESET_ALL_PATTERN");
            Assert.Equal(new byte[] { 1, 1, 1, 1 }, _arduino.GetCurrentPatterns().LedPatternList.Select(p => p.PatternIndex).ToArray());

            string journal = _service.Serial.ReadJournal();
            _arduino.ArdCommand("COMMAND_DELAY");
            _arduino.ArdCommand("NO_SUCH_COMMAND");
            // Neither a delay nor an unknown command may send anything to the controller, so the
            // journal must stay the same.
            Assert.Equal(journal, _service.Serial.ReadJournal());

            _arduino.ArdCommand("DISCONNECT");
            Assert.Equal(4, _arduino.GetCurrentPatterns().LedPatternList.Count);
            Assert.StartsWith("LPC-V1.0-0001", _arduino.GetControllerIdentifier());
            Assert.Null(_arduino.CheckSeriportConnection());
        }

        [Fact]
        public void WithoutAControllerTheCallsAnswerEmpty()
        {
            // Empties the WMI class WIN32_PnPEntity so that the restarted service finds no
            // controller; the finally block restarts it with the usual data so that later tests in
            // the collection see the device again.
            _service.RestartWithData(data => data["classes"]["WIN32_PnPEntity"] = new JArray());
            try
            {
                var arduino = ServiceFixture.Client<IArduinoServiceContract>("http://localhost:43567/NssService/service/Arduino");
                Assert.Equal("NotInstalled", arduino.CheckSeriportConnection());
                Assert.Empty(arduino.GetCurrentPatterns().LedPatternList);
                Assert.Equal(string.Empty, arduino.GetControllerIdentifier());
            }
            finally
            {
                _service.Restart();
            }
        }
    }
}

namespace NucSoftwareStudio.Tests
{
    /// <summary>SerialDeviceAccess's calls that no endpoint reaches, in this process, on a controller of its own.</summary>
    public class SerialDeviceAccessTests
    {
        [Fact]
        public void ConnectionStatusAndPatternModeFollowTheController()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nss-serial-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            Environment.SetEnvironmentVariable("NSS_WMI_DATA", Path.Combine(ServiceFixture.Folder, "nuc-wmi.json"));
            Environment.CurrentDirectory = folder;
            using (var controller = new SerialController(folder))
            {
                try
                {
                    // Before ConnectToDevice the LED counts are four zeros; afterwards they are
                    // the controller's AUTONUM? answer of 8,8,8,8.
                    Assert.Equal(new byte[4], SerialDeviceAccess.GetLedConnectionStatus());
                    Assert.True(SerialDeviceAccess.ConnectToDevice());
                    Assert.Equal(new byte[] { 8, 8, 8, 8 }, SerialDeviceAccess.GetLedConnectionStatus());

                    var eight = new List<SerialDeviceAccessLibrary.LedPattern> { new SerialDeviceAccessLibrary.LedPattern((byte)'A', 8, 3) };
                    SerialDeviceAccess.SetLEDPattern(eight);
                    SerialDeviceAccess.SetLEDPattern(eight);
                    SerialDeviceAccess.GetCurrentPatternsV2();
                    Assert.Equal(8, SerialDeviceAccess.GetNowLEDPatternIndex());
                    // The same pattern sent twice must reach the controller only once, so the
                    // journal holds exactly one AP8 line.
                    Assert.Single(File.ReadAllLines(controller.Journal), "AP8");
                    SerialDeviceAccess.ResetAllPattern();
                    Assert.Equal(0, SerialDeviceAccess.GetNowLEDPatternIndex());

                    // The same pattern as before the reset reaches the controller again.
                    SerialDeviceAccess.SetLEDPattern(eight);
                    Assert.Equal(8, SerialDeviceAccess.GetCurrentPatternsV2().LedPatternList[0].PatternIndex);
                }
                finally
                {
                    SerialDeviceAccess.DisconnectFromDevice();
                    Environment.CurrentDirectory = previous;
                }
            }
        }
    }
}

namespace NucSoftwareStudio.Tests
{
    /// <summary>The in-memory controller that ArduinoMockService drives.</summary>
    public class SerialDeviceAccessMockTests
    {
        private static List<SerialDeviceAccessLibrary.LedPattern> Pattern(char channel, byte index) =>
            new List<SerialDeviceAccessLibrary.LedPattern> { new SerialDeviceAccessLibrary.LedPattern((byte)channel, index, 5) };

        [Fact]
        public void PatternNineAfterPatternEightDrivesChannelsBToD()
        {
            var mock = new NucSoftwareStudioService.Arduino.SerialDeviceAccessMock();
            mock.SetLEDPattern(Pattern('B', 9));
            mock.SetLEDPattern(Pattern('A', 8));

            // B9, then A8, then B9 again: this second B9 leaves pattern 8 and must end with A on 1
            // and B to D on 9.
            var status = mock.SetLEDPattern(Pattern('B', 9));

            Assert.Equal(new byte[] { 1, 9, 9, 9 }, status.LedPatternList.Select(p => p.PatternIndex).ToArray());
        }
    }
}
