/*
 * Data contract for one LED pattern: channel, pattern index, palette bytes, and maximum
 * brightness, speed and rainbow settings. The constructors cover several parameter shapes: a
 * one-byte palette with brightness, rainbow and optionally speed; a three-byte palette with
 * brightness and speed; or brightness alone. Any parameter a constructor does not take keeps
 * LedPatternDefaultValueSettings.ParametersDefaultValue from the property initializers. Every
 * constructor allocates Palette, with one element except in the three-byte form.
 */
using System.Runtime.Serialization;
using SerialDeviceAccessLibrary;

namespace NucSoftwareStudioService.LedControl.Models
{
    [DataContract]
    public class LedPattern
    {
        [DataMember]
        public byte Channel { get; set; }
        [DataMember]
        public byte PatternIndex { get; set; }
        [DataMember]
        public byte[] Palette;
        /// <summary>
        /// Property initializers run before any constructor body, so each constructor overrides
        /// only what it assigns.
        /// </summary>
        [DataMember]
        public byte MaxBrightness { get; set; } = LedPatternDefaultValueSettings.ParametersDefaultValue;
        [DataMember]
        public byte Speed { get; set; } = LedPatternDefaultValueSettings.ParametersDefaultValue;
        [DataMember]
        public byte RainBow { get; set; } = LedPatternDefaultValueSettings.ParametersDefaultValue;

        public LedPattern()
        {
            Palette = new byte[1];
        }

        public LedPattern(byte channel, byte patternIndex)
        {
            Palette = new byte[1];
            Channel = channel;
            PatternIndex = patternIndex;
        }

        public LedPattern(byte channel, byte patternIndex, byte palette, byte maxBrightness, byte rainBow, byte speed)
        {
            Palette = new byte[1];
            Channel = channel;
            PatternIndex = patternIndex;
            Palette[0] = palette;
            MaxBrightness = maxBrightness;
            RainBow = rainBow;
            Speed = speed;
        }

        /// <summary>
        /// palette5 to palette7 land in Palette[0] to Palette[2]. RainBow keeps its default.
        /// </summary>
        public LedPattern(byte channel, byte patternIndex, byte palette5, byte palette6, byte palette7, byte maxBrightness, byte speed)
        {
            Palette = new byte[3];
            Channel = channel;
            PatternIndex = patternIndex;
            Palette[0] = palette5;
            Palette[1] = palette6;
            Palette[2] = palette7;
            MaxBrightness = maxBrightness;
            Speed = speed;
        }

        public LedPattern(byte channel, byte patternIndex, byte maxBrightness)
        {
            Palette = new byte[1];
            Channel = channel;
            PatternIndex = patternIndex;
            MaxBrightness = maxBrightness;
        }

        /// <summary>
        /// Same as the six-argument form except that Speed keeps its default.
        /// </summary>
        public LedPattern(byte channel, byte patternIndex, byte palette, byte maxBrightness, byte rainBow)
        {
            Palette = new byte[1];
            Channel = channel;
            PatternIndex = patternIndex;
            Palette[0] = palette;
            MaxBrightness = maxBrightness;
            RainBow = rainBow;
        }

        /// <summary>
        /// This constructor takes palette, brightness, rainbow, speed in that order, so the result
        /// is pattern 1, palette 0, brightness 5, rainbow 1, speed 5.
        /// </summary>
        public static LedPattern DefaultPattern(byte Channel)
        {
            return new LedPattern(Channel, 1, 0, 5, 1, 5);
        }
    }
}
