/*
 * Forwards the LED contract to the serial controller through the static ArduinoWrapper and
 * SerialDeviceAccess classes, so the connection is shared across the process rather than held by
 * this WCF instance. Each data call first tries to connect if ArduinoWrapper reports no
 * connection. It then translates between the model LedPattern/LedStatus types and the
 * SerialDeviceAccessLibrary ones. The aliases after the SerialDeviceAccessLibrary import make the
 * bare names mean the model types, since that namespace has types with the same names.
 */
using NucSoftwareStudioService.Arduino;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.Wcf;
using SerialDeviceAccessLibrary;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using LedPattern = NucSoftwareStudioService.LedControl.Models.LedPattern;
using LedStatus = NucSoftwareStudioService.LedControl.Models.LedStatus;

namespace NucSoftwareStudioService.LedControl.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ArduinoService : IArduinoServiceContract
    {
        #region Methods
        /// <summary>
        /// Plug command interface for all LED commands
        /// Reset - Reset pattern to random
        /// Disable - Disable all LED channels
        /// Eanable - Enable all LED channels
        /// Delay - Set the time delay when updating control command to Firmware
        /// </summary>
        /// <param name="CommandName">Command to led</param>
        public void ArdCommand(string CommandName)
        {
            // The name goes to ArduinoWrapper.ArduinoCall unchanged, and no connect attempt is
            // made here first.
            ArduinoWrapper.ArduinoCall(CommandName);
        }

        public bool CheckConnectionHealth()
        {
            return true;
        }

        public LedStatus GetCurrentPatterns()
        {
            if (!ArduinoWrapper.Connected)
            {
                ArduinoWrapper.Connect();
            }

            // Connected is checked again because Connect may not succeed; in that case the caller
            // gets a new, empty LedStatus.
            if (ArduinoWrapper.Connected)
            {
                // Uses the V2 read of current patterns. Each returned pattern is copied into a new
                // model LedPattern, with its palette list turned into an array.
                SerialDeviceAccessLibrary.LedStatus ledStatus = SerialDeviceAccessLibrary.SerialDeviceAccess.GetCurrentPatternsV2();
                LedStatus status = new LedStatus();
                status.ButtonStatus = ledStatus.ButtonStatus;
                if (ledStatus.LedPatternList.Count > 0)
                {
                    foreach (var serialLedPattern in ledStatus.LedPatternList)
                    {
                        var ledPattern = new LedPattern();
                        ledPattern.Channel = serialLedPattern.Channel;
                        ledPattern.MaxBrightness = serialLedPattern.MaxBrightness;
                        ledPattern.PatternIndex = serialLedPattern.PatternIndex;
                        ledPattern.RainBow = serialLedPattern.RainBow;
                        ledPattern.Speed = serialLedPattern.Speed;
                        ledPattern.Palette = serialLedPattern.Palette.ToArray();
                        status.LedPatternList.Add(ledPattern);
                    }
                }
                return status;
            }
            return new LedStatus();
        }

        public void SetLedPattern(List<LedPattern> patternList)
        {
            if (!ArduinoWrapper.Connected)
            {
                ArduinoWrapper.Connect();
            }
            var TranslatedPatternList = new List<SerialDeviceAccessLibrary.LedPattern>();
            foreach(LedPattern nssPattern in patternList)
            {
                var serialLedPattern = new SerialDeviceAccessLibrary.LedPattern();
                serialLedPattern.Channel = nssPattern.Channel;
                serialLedPattern.MaxBrightness = nssPattern.MaxBrightness;
                serialLedPattern.PatternIndex = nssPattern.PatternIndex;
                serialLedPattern.RainBow = nssPattern.RainBow;
                serialLedPattern.Speed = nssPattern.Speed;
                // A null palette is sent as an empty list.
                serialLedPattern.Palette = nssPattern.Palette == null ? new List<byte>() : nssPattern.Palette.ToList();
                TranslatedPatternList.Add(serialLedPattern);
            }
            SerialDeviceAccessLibrary.SerialDeviceAccess.SetLEDPattern(TranslatedPatternList);
        }

        public string GetControllerIdentifier()
        {
            if (!ArduinoWrapper.Connected)
            {
                ArduinoWrapper.Connect();
            }
            // If the connect attempt did not succeed, an empty string comes back instead of an
            // identifier.
            if (ArduinoWrapper.Connected)
            {
                return (SerialDeviceAccess.GetControllerIdentifier());
            }
            return string.Empty;
        }

        public string CheckSeriportConnection()
        {
            if (!ArduinoWrapper.Connected)
            {
                ArduinoWrapper.Connect();
            }
            // Returns whatever text ArduinoWrapper.SerialPortError holds after the connect
            // attempt, so callers read the outcome from this string.
            return ArduinoWrapper.SerialPortError;
        }
        #endregion
    }
}
