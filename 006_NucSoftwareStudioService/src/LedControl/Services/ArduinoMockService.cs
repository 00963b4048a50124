/*
 * Answers the same IArduinoServiceContract as ArduinoService, but routes every LED call to a
 * SerialDeviceAccessMock held by this single WCF instance instead of the static serial access.
 * Connection checks and the controller identifier return fixed values. Pattern data is copied
 * field by field between the model LedPattern/LedStatus types and the SerialDeviceAccessLibrary
 * ones, in both directions, with palettes converted between arrays and lists.
 */
using NucSoftwareStudioService.Arduino;
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.Wcf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace NucSoftwareStudioService.LedControl.Services
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ArduinoMockService : IArduinoServiceContract
    {
        private SerialDeviceAccessMock serialDeviceAccess = new SerialDeviceAccessMock();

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
            // The field is not readonly, so each entry point re-creates the device object if it
            // was set to null before use.
            if (serialDeviceAccess == null)
            {
                serialDeviceAccess = new SerialDeviceAccessMock();
            }
            // Names are matched exactly and case-sensitively. An unknown or null name falls to
            // default and does nothing, and no error is sent back.
            switch (CommandName)
            {
                case "RESET_ALL_PATTERN":
                    {
                        serialDeviceAccess.ResetAllPattern();
                        break;
                    }
                case "ENABLE_ALL":
                    {
                        serialDeviceAccess.EnableAll();
                        break;
                    }
                case "DISABLE_ALL":
                    {
                        serialDeviceAccess.DisableAll();
                        break;
                    }
                case "COMMAND_DELAY":
                    {
                        serialDeviceAccess.SendCommandDelayTime();
                        break;
                    }
                case "DISCONNECT":
                    {
                        serialDeviceAccess.DisconnectFromDevice();
                        break;
                    }
                default:
                    break;
            }
        }

        public bool CheckConnectionHealth()
        {
            return true;
        }

        /// <summary>
        /// Only reachable through a class reference. WCF clients calling through the contract get
        /// the explicit string version below, which has to be an explicit implementation because
        /// this method has the same name with a bool return.
        /// </summary>
        public bool CheckSeriportConnection()
        {
            return true;
        }

        string IArduinoServiceContract.CheckSeriportConnection()
        {
            return string.Empty;
        }

        public string GetControllerIdentifier()
        {
            return string.Empty;
        }

        public LedStatus GetCurrentPatterns()
        {
            if (serialDeviceAccess == null)
            {
                serialDeviceAccess = new SerialDeviceAccessMock();
            }
            SerialDeviceAccessLibrary.LedStatus ledStatus = serialDeviceAccess.GetCurrentPatterns();
            LedStatus status = new LedStatus();
            status.ButtonStatus = ledStatus.ButtonStatus;
            // An empty pattern list gives a LedStatus that carries only ButtonStatus.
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
                    // ToArray builds a new array, so later edits to the returned pattern do not
                    // reach the device object's list.
                    ledPattern.Palette = serialLedPattern.Palette.ToArray();
                    status.LedPatternList.Add(ledPattern);
                }
            }
            return status;
        }

        public void SetLedPattern(List<LedPattern> patternList)
        {
            if (serialDeviceAccess == null)
            {
                serialDeviceAccess = new SerialDeviceAccessMock();
            }
            var TranslatedPatternList = new List<SerialDeviceAccessLibrary.LedPattern>();
            foreach (LedPattern nssPattern in patternList)
            {
                var serialLedPattern = new SerialDeviceAccessLibrary.LedPattern();
                serialLedPattern.Channel = nssPattern.Channel;
                serialLedPattern.MaxBrightness = nssPattern.MaxBrightness;
                serialLedPattern.PatternIndex = nssPattern.PatternIndex;
                serialLedPattern.RainBow = nssPattern.RainBow;
                serialLedPattern.Speed = nssPattern.Speed;
                // A null palette becomes an empty list, so the device object never gets a null
                // palette. For example, a pattern with Channel 2 and Palette null is sent with
                // Channel 2 and zero palette bytes.
                serialLedPattern.Palette = nssPattern.Palette == null ? new List<byte>() : nssPattern.Palette.ToList();
                TranslatedPatternList.Add(serialLedPattern);
            }
            serialDeviceAccess.SetLEDPattern(TranslatedPatternList);
        }
        #endregion
    }
}
