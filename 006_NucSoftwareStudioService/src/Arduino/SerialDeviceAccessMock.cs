/*
 * Keeps the state of four LED channels, A to D, and a seven-entry palette in memory, and answers
 * connect, pattern and status calls without any port I/O: connecting always succeeds, and device
 * info, disconnect and delay setting do nothing. SetLEDPattern walks the incoming list. When a
 * pattern outside the whole-board modes 8 and 9 arrives, it leaves those modes; when a pattern 8
 * or 9 arrives, it enters that mode. Otherwise it copies the settings onto the matching channel
 * and keeps the three-colour patterns 5 to 7 on one shared palette. Every LedStatus returned holds
 * the live _currentPatterns list, so callers see later changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SerialDeviceAccessLibrary;

namespace NucSoftwareStudioService.Arduino
{
    public class SerialDeviceAccessMock
    {
        private readonly LedPatternType _ledPatternType = new LedPatternType();
        /// <summary>
        /// Convert.ToByte turns each letter into its character code, for example 'A' becomes 65,
        /// and that byte is the channel key.
        /// </summary>
        private readonly List<char> _ledChannelType = new List<char> { 'A', 'B', 'C', 'D' };
        private readonly int _sendCommandDelayTime;
        private readonly List<LedPattern> _currentPatterns = new List<LedPattern>();
        /// <summary>
        /// Holds the same LedPattern objects as _currentPatterns, keyed by channel byte, so a
        /// change made through either collection shows in both.
        /// </summary>
        private readonly Dictionary<byte, LedPattern> _LEDStatus;
        private readonly List<byte> _paletteStatus;
        /// <summary>
        /// Flags for the whole-board modes; each Enter and Exit helper checks its own flag and
        /// returns false when there is nothing to change.
        /// </summary>
        private bool _isPattern8;
        private bool _isPattern9;
        /// <summary>
        /// Stays NotSetting until EnableAll or DisableAll is called.
        /// </summary>
        private BntStatus _buttonStatus = BntStatus.NotSetting;

        public SerialDeviceAccessMock()
        {
            _LEDStatus = new Dictionary<byte, LedPattern>();
            _paletteStatus = new List<byte>();
            // Used by SendCommandDelayTime; SetSendCommandDelayTime never changes it.
            _sendCommandDelayTime = 100;

            foreach (var channel in _ledChannelType)
            {
                var led = new LedPattern(Convert.ToByte(channel), DataWriterObjectSettings.ChannelDefaultPatternIndex, 0,
                    DataWriterObjectSettings.ChannelDefaultBrightness, DataWriterObjectSettings.ChannelDefaultRainBow, DataWriterObjectSettings.ChannelDefaultSpeed);
                _currentPatterns.Add(led);
                _LEDStatus.Add(Convert.ToByte(channel), led);
            }

            _paletteStatus.Add(DataWriterObjectSettings.C1DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C2DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C3DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C4DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C5DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C6DefaultValue);
            _paletteStatus.Add(DataWriterObjectSettings.C7DefaultValue);
            _isPattern8 = false;
            _isPattern9 = false;
        }

        public void SetDeviceInfo(String vid, String pid)
        {
        }

        public bool ConnectToDevice()
        {
            return true;
        }

        public void DisconnectFromDevice()
        {
        }

        public LedPatternType GetSupportedPatterns()
        {
            return _ledPatternType;
        }

        /// <summary>
        /// Puts channel A on pattern 1 at speed 5 and channels B to D on pattern 9 with rainbow at
        /// speed 255. It does not clear _isPattern8; SetLEDPattern leaves mode 8 before it gets
        /// here.
        /// </summary>
        private bool EnterPattern9()
        {
            if (_isPattern9)
            {
                return false;
            }

            foreach (var channel in _currentPatterns)
            {
                if (channel.Channel == 'A')
                {
                    channel.PatternIndex = 1;
                    channel.RainBow = 0;
                    channel.Speed = 5;
                    channel.MaxBrightness = 5;
                    channel.Palette = new List<byte> { 0 };
                }
                else
                {
                    channel.PatternIndex = 9;
                    channel.RainBow = 1;
                    channel.Speed = 255;
                    channel.MaxBrightness = 5;
                    channel.Palette = new List<byte> { 0 };
                }
            }
            _isPattern9 = true;

            return true;
        }

        /// <summary>
        /// Resets every channel, including A, to pattern 1 with no rainbow, speed 5, brightness 5
        /// and palette {0}.
        /// </summary>
        private bool ExitPattern9()
        {
            if (!_isPattern9)
            {
                return false;
            }

            foreach (var channel in _currentPatterns)
            {
                channel.PatternIndex = 1;
                channel.RainBow = 0;
                channel.Speed = 5;
                channel.MaxBrightness = 5;
                channel.Palette = new List<byte> { 0 };
            }
            _isPattern9 = false;

            return true;
        }

        private bool EnterPattern8()
        {
            if (_isPattern8)
            {
                return false;
            }

            foreach (var channel in _currentPatterns)
            {
                // All four channels get the same fixed settings, whatever speed or brightness the
                // request carried.
                channel.PatternIndex = 8;
                channel.RainBow = 1;
                channel.Speed = 255;
                channel.MaxBrightness = 5;
                channel.Palette = new List<byte> { 0 };
            }
            _isPattern8 = true;
            // Pattern 8 drives channel A as well, so pattern 9 is left.
            _isPattern9 = false;

            return true;
        }

        private bool ExitPattern8()
        {
            if (!_isPattern8)
            {
                return false;
            }

            foreach (var channel in _currentPatterns)
            {
                channel.PatternIndex = 1;
                channel.RainBow = 0;
                channel.Speed = 5;
                channel.MaxBrightness = 5;
                channel.Palette = new List<byte> { 0 };
            }
            _isPattern8 = false;

            return true;
        }

        /// <summary>
        /// Entries are applied in list order, and each one may change channels other than its own.
        /// </summary>
        public LedStatus SetLEDPattern(List<LedPattern> patternList)
        {
            foreach (var ledPattern in patternList)
            {
                // if current state is pattern 9, then clear all led including A before applying next pattern
                if (_isPattern9 && ledPattern.Channel != 'A' && ledPattern.PatternIndex != 9)
                {
                    // For example, in mode 9 a channel B entry with pattern 3 resets all channels
                    // to pattern 1 before B takes pattern 3. A channel A entry with pattern 3
                    // skips this step, so A changes while B to D stay on pattern 9.
                    ExitPattern9();
                }

                if (_isPattern8 && ledPattern.PatternIndex != 8)
                {
                    ExitPattern8();
                }

                // if pattern 8 then commands for all channels are same
                if (ledPattern.PatternIndex == 8)
                {
                    EnterPattern8();
                    // Any entries after the first 8 or 9 are dropped, and the result is returned
                    // even when the mode was already active.
                    break;
                }

                // If pattern 9 then commands for all channels are same except for channel A
                if (ledPattern.PatternIndex == 9)
                {
                    EnterPattern9();
                    break;
                }

                if (ThreeColorPattern(ledPattern.PatternIndex))
                {
                    // Finds a channel already on a three-colour pattern; when none exists the palette
                    // sent in is used unchanged. Another three-colour pattern takes its palette.
                    var threeColorChannel = _currentPatterns.Find(x => ThreeColorPattern(x.PatternIndex));
                    if (threeColorChannel != null)
                    {
                        // For example, with B on pattern 5 using palette P, a request putting C on
                        // pattern 6 with palette Q makes C use P. The same request with pattern 5
                        // switches every channel on 5, 6 or 7 to Q.
                        if (ledPattern.PatternIndex != threeColorChannel.PatternIndex)
                        {
                            var threeColorPalette = CurrentThreeColorPalette();
                            if (threeColorPalette != null)
                            {
                                ledPattern.Palette = threeColorPalette;
                            }
                        }
                        else
                        {
                            foreach (var channel in _currentPatterns)
                            {
                                if (ThreeColorPattern(channel.PatternIndex))
                                {
                                    channel.Palette = ledPattern.Palette;
                                }
                            }
                        }
                    }
                }

                // An entry whose channel matches none of A to D changes nothing here. The palette
                // list is assigned by reference, so it stays shared with the caller's object.
                foreach (var channel in _currentPatterns)
                {
                    if (channel.Channel == ledPattern.Channel)
                    {
                        channel.PatternIndex = ledPattern.PatternIndex;
                        channel.RainBow = ledPattern.RainBow;
                        channel.Speed = ledPattern.Speed;
                        channel.MaxBrightness = ledPattern.MaxBrightness;
                        channel.Palette = ledPattern.Palette;
                    }
                }
            }
            return new LedStatus { LedPatternList = _currentPatterns, ButtonStatus = _buttonStatus };
        }
        /// <summary>
        /// True only for pattern indexes 5, 6 and 7.
        /// </summary>
        private bool ThreeColorPattern(byte PatternIndex)
        {
            if (PatternIndex == 5 || PatternIndex == 6 || PatternIndex == 7)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the palette of the first channel, in A to D order, that is on a three-colour
        /// pattern, or null when no channel is.
        /// </summary>
        private List<byte> CurrentThreeColorPalette()
        {
            List<byte> threeColorpalette = null;
            foreach (var channel in _currentPatterns)
            {
                if (ThreeColorPattern(channel.PatternIndex))
                {
                    threeColorpalette = channel.Palette;
                    break;
                }
            }
            return threeColorpalette;
        }

        public LedStatus GetCurrentPatterns()
        {
            return new LedStatus { LedPatternList = _currentPatterns, ButtonStatus = _buttonStatus };
        }

        public string GetControllerIdentifier()
        {
            return "TestId";
        }

        /// <summary>
        /// Same reset as the exit helpers except rainbow is 1, and both mode flags are cleared.
        /// </summary>
        public bool ResetAllPattern()
        {
            foreach (var channel in _currentPatterns)
            {
                channel.PatternIndex = 1;
                channel.RainBow = 1;
                channel.Speed = 5;
                channel.MaxBrightness = 5;
                channel.Palette = new List<byte> { 0 };
            }
            _isPattern8 = false;
            _isPattern9 = false;
            return true;
        }

        /// <summary>
        /// Sets the button state to Off, which later LedStatus results report; the method always
        /// returns true.
        /// </summary>
        public bool DisableAll()
        {
            _buttonStatus = BntStatus.Off;
            var status = new LedStatus();
            status.LedPatternList = _currentPatterns;
            status.ButtonStatus = _buttonStatus;
            return true;
        }

        /// <summary>
        /// Sets the button state to On for later LedStatus results; the method always returns true.
        /// </summary>
        public bool EnableAll()
        {
            _buttonStatus = BntStatus.On;
            var status = new LedStatus();
            status.LedPatternList = _currentPatterns;
            status.ButtonStatus = _buttonStatus;
            return true;
        }

        /// <summary>
        /// The argument is not stored, so the delay stays at 100 ms.
        /// </summary>
        public void SetSendCommandDelayTime(int delaytime = 100)
        {
        }

        /// <summary>
        /// Waits 100 ms and never sends anything.
        /// </summary>
        public async Task SendCommandDelayTime()
        {
            //avoid deadlocked situation where UI thread wait for the task to be complete
            await Task.Delay(_sendCommandDelayTime).ConfigureAwait(false);
        }
    }
}
