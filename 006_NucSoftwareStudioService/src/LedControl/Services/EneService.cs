/*
 * Exposes the LED serial device as a WCF service with one shared instance, leaving all connection
 * state to EneWrapper's static members. Most operations first connect when EneWrapper.Connected is
 * false, then call SerialDeviceAccess directly. Patterns are copied field by field between this
 * service's LedPattern and LedStatus models and the library's own types. GetCurrentPatterns and
 * GetControllerIdentifier return empty results when no connection can be made, whereas
 * SetLedPattern sends to the library whatever the connect outcome.
 */
using NucSoftwareStudioService.ENE;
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
    public partial class EneService : IEneServiceContract
    {
        #region Public Methods

        /// <summary>
        /// Always true; it only shows that the service answered, not that the device is reachable.
        /// </summary>
        public bool CheckConnectionHealth()
        {
            return true;
        }

        public string CheckSeriportConnection()
        {
            if (!EneWrapper.Connected)
            {
                EneWrapper.Connect();
            }
            // When already connected no new attempt is made, so this is the error text left by the
            // last Connect call.
            return EneWrapper.SerialPortError;
        }

        public void EneCommand(string CommandName)
        {
            EneWrapper.EneCall(CommandName);
        }

        public LedStatus GetCurrentPatterns()
        {
            if (!EneWrapper.Connected)
            {
                EneWrapper.Connect();
            }

            // Checked again after the connect attempt so that a failed connect returns an empty
            // LedStatus instead of querying the library.
            if (EneWrapper.Connected)
            {
                var patterns = SerialDeviceAccess.GetCurrentPatternsV2();
                var results = new LedStatus();

                results.ButtonStatus = patterns.ButtonStatus;
                if (patterns.LedPatternList.Count > 0)
                {
                    foreach (var pattern in patterns.LedPatternList)
                    {
                        var ledPattern = new LedPattern();
                        ledPattern.Channel = pattern.Channel;
                        ledPattern.MaxBrightness = pattern.MaxBrightness;
                        ledPattern.PatternIndex = pattern.PatternIndex;
                        ledPattern.RainBow = pattern.RainBow;
                        ledPattern.Speed = pattern.Speed;
                        // The library holds the palette as a list; the service model takes an
                        // array copy.
                        ledPattern.Palette = pattern.Palette.ToArray();

                        results.LedPatternList.Add(ledPattern);
                    }
                }
                return results;
            }
            else
            {
                return new LedStatus();
            }
        }

        public string GetControllerIdentifier()
        {
            if (!EneWrapper.Connected)
            {
                EneWrapper.Connect();
            }
            if (EneWrapper.Connected)
            {
                return SerialDeviceAccess.GetControllerIdentifier();
            }
            // Empty string signals that no connection could be made.
            return string.Empty;
        }

        public byte[] LedConnectionStatus()
        {
            return EneWrapper.LedConnectionStatus();
        }

        public void SetLedPattern(List<LedPattern> patternList)
        {
            // The outcome of this connect is not checked; SetLEDPattern below is called either
            // way.
            if (!EneWrapper.Connected)
            {
                EneWrapper.Connect();
            }
            var serialLedPatterns = new List<SerialDeviceAccessLibrary.LedPattern>();

            foreach (var pattern in patternList)
            {
                var serialLedPattern = new SerialDeviceAccessLibrary.LedPattern();
                serialLedPattern.Channel = pattern.Channel;
                serialLedPattern.MaxBrightness = pattern.MaxBrightness;
                serialLedPattern.PatternIndex = pattern.PatternIndex;
                serialLedPattern.RainBow = pattern.RainBow;
                serialLedPattern.Speed = pattern.Speed;
                // A null palette from the client becomes an empty list, so the library never
                // receives null.
                serialLedPattern.Palette = pattern.Palette == null ? new List<byte>() : pattern.Palette.ToList();

                serialLedPatterns.Add(serialLedPattern);
            }

            SerialDeviceAccess.SetLEDPattern(serialLedPatterns);
        }

        #endregion Public Methods
    }
}
