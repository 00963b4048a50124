using System.Collections.Generic;

namespace SerialDeviceAccessLibrary
{
    /// <summary>
    /// LED Pattern Object
    /// V1 class Obsolete
    /// </summary>
    public class LedPattern
    {
        /// <summary>
        /// update LED channel
        /// </summary>
        public byte Channel { get; set; }

        /// <summary>
        /// Essential elements : LED Pattern Index Number
        /// </summary>
        public byte PatternIndex { get; set; }

        /// <summary>
        /// Essential elements : brightness of patterns
        /// </summary>
        public byte MaxBrightness { get; set; } = LedPatternDefaultValueSettings.ParametersDefaultValue;

        /// <summary>
        /// Parameter Element : LED Blinking Speed
        /// </summary>
        public byte Speed { get; set; } = LedPatternDefaultValueSettings.ParametersDefaultValue;

        /// <summary>
        /// Parameter Element : Number of rainbow rounds
        /// </summary>
        public byte RainBow { get; set; } = LedPatternDefaultValueSettings.ParametersDefaultValue;

        /// <summary>
        /// Parameter element : color palette
        /// If you set one in pattern type 1 or 9, two in pattern type 2 3 4 or 3 in pattern type 5 6 7
        /// </summary>
        public List<byte> Palette { get; set; } = new List<byte>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public LedPattern() { }

        /// <summary>
        /// argument constructor (channel , patternIndex)
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="patternIndex"></param>
        public LedPattern(byte channel, byte patternIndex)
        {
            // All other parameters keep their defaults: 255 for MaxBrightness, Speed and RainBow,
            // and an empty Palette.
            Channel = channel;
            PatternIndex = patternIndex;
        }

        /// <summary>
        /// argument constructor (channel,patternIndex, palette, maxBrightness, rainBow, speed)
        /// Pattern Type 1 use
        /// Palette is byte list add it
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="patternIndex"></param>
        /// <param name="palette"></param>
        /// <param name="maxBrightness"></param>
        /// <param name="rainBow"></param>
        /// <param name="speed"></param>
        public LedPattern(byte channel,byte patternIndex, byte palette, byte maxBrightness, byte rainBow, byte speed)
        {
            // Palette is built by property initialisation before this body runs, so Add never sees
            // a null list.
            Channel = channel;
            PatternIndex = patternIndex;
            // Only one palette entry is added here, which is the count the palette note asks for
            // with pattern types 1 and 9.
            Palette.Add(palette);
            MaxBrightness = maxBrightness;
            RainBow = rainBow;
            Speed = speed;
        }

        /// <summary>
        /// argument constructor (channel,patternIndex, Color5, Color6, Color7, maxBrightness, speed)
        /// Pattern Type 5 6 7 use
        /// Palette is byte list add it
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="patternIndex"></param>
        /// <param name="palette5"></param>
        /// <param name="palette6"></param>
        /// <param name="palette7"></param>
        /// <param name="maxBrightness"></param>
        /// <param name="speed"></param>
        public LedPattern(byte channel, byte patternIndex, byte palette5, byte palette6, byte palette7, byte maxBrightness, byte speed)
        {
            Channel = channel;
            PatternIndex = patternIndex;
            // The three palettes are added in order 5, 6, 7, so that index 0 of the list always
            // holds palette5.
            Palette.Add(palette5);
            Palette.Add(palette6);
            Palette.Add(palette7);
            // RainBow is not set by this overload and keeps the default of 255.
            MaxBrightness = maxBrightness;
            Speed = speed;
        }

        /// <summary>
        /// argument constructor ( channel ,patternIndex,maxBrightness)
        /// Pattern Type 8 use
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="patternIndex"></param>
        /// <param name="maxBrightness"></param>
        public LedPattern(byte channel, byte patternIndex, byte maxBrightness)
        {
            // Palette stays an empty list and Speed and RainBow stay at 255, so only MaxBrightness
            // is supplied for pattern 8.
            Channel = channel;
            PatternIndex = patternIndex;
            MaxBrightness = maxBrightness;
        }

        /// <summary>
        /// argument constructor ( channel ,patternIndex , palette, maxBrightness,rainBow)
        /// Pattern Type 9 use
        /// Palette is byte list add it
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="patternIndex"></param>
        /// <param name="palette"></param>
        /// <param name="maxBrightness"></param>
        /// <param name="rainBow"></param>
        public LedPattern(byte channel, byte patternIndex,byte palette, byte maxBrightness, byte rainBow)
        {
            // Speed is not set by this overload and keeps the default of 255, which matches
            // pattern 9's allowed parameters having no D entry.
            Channel = channel;
            PatternIndex = patternIndex;
            Palette.Add(palette);
            MaxBrightness = maxBrightness;
            RainBow = rainBow;
        }

        /// <summary>
        /// default pattern setting 
        /// </summary>
        /// <returns>new pattern</returns>
        public static LedPattern DefaultPattern(byte Channel)
        {
            // Six arguments pick the pattern-type-1 overload: palette 0, max brightness 5, rainbow
            // 1, speed 5, on pattern index 1.
            return new LedPattern(Channel, 1,0,5,1,5);
        }
    }
}
