/*
 * Gives the positions in a received status message where each field starts.
 */
namespace SerialDeviceAccessLibrary
{
    public static class ReceiveMessageOffsetSettings
    {
        /// <summary>
        /// Positions 1 to 3 come before the first palette at 4.
        /// </summary>
        public const uint ChannelPatternIndexOffset = 0;
        public const uint C1PaletteOffset = 4;
        public const uint C2PaletteOffset = 5;
        public const uint C3PaletteOffset = 6;
        public const uint C4PaletteOffset = 7;
        public const uint C5PaletteOffset = 8;
        public const uint C6PaletteOffset = 9;
        public const uint C7PaletteOffset = 10;
        /// <summary>
        /// Brightness and speed each span four positions (11 to 15 and 15 to 19), while each
        /// palette takes one.
        /// </summary>
        public const uint MaxBrightnessOffset = 11;
        public const uint PatternSpeedOffset = 15;
        public const uint RainBowOffset = 19;
    }
}
