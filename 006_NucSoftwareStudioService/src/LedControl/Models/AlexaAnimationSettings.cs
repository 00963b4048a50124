/*
 * Speed, brightness and direction for the Alexa LED animation, defaulting to 6, 100 and 3.
 * Json.NET fills only the properties found in the saved file, so missing ones keep these defaults.
 */
using NucSoftwareStudioService.LedControl.Services;

namespace NucSoftwareStudioService.LedControl.Models
{
    public class AlexaAnimationSettings
    {
        private const byte DEFAULT_SPEED = 6;
        private const byte DEFAULT_BRIGHTNESS = 100;
        private const byte DEFAULT_DIRECTION = 3;

        public byte Speed { get; set; }
        public byte Brightness { get; set; }
        public byte Direction { get; set; }

        public AlexaAnimationSettings()
        {
            Speed = DEFAULT_SPEED;
            Brightness = DEFAULT_BRIGHTNESS;
            Direction = DEFAULT_DIRECTION;
        }
    }
}
