/*
 * Sets or blanks the light bar through a WMI method whose name is found once. The first call
 * probes for the current method, then the legacy one, and caches the result in a static field.
 * Every call sends an eight-byte block: function byte, state, speed, brightness, direction and
 * three zero bytes. Eight bytes matches the width WmiWrapper reads when the command argument is a
 * 64-bit integer.
 */
using NucSoftwareStudioService.LedControl.Models;
using NucSoftwareStudioService.WMI;

namespace NucSoftwareStudioService.LedControl.WMI
{
    public static class AlexaWmiControl
    {
        private static readonly byte[] OFF_PARAMETERS = new byte[] { WmiWrapper.ALEXA_LED_CONTROL_FUNCTION, AlexaConstants.BLANK, AlexaConstants.DEFAULT_SPEED, AlexaConstants.DEFAULT_BRIGHTNESS, AlexaConstants.DEFAULT_DIRECTION, 0, 0, 0 };
        private static string _alexaLedControlMethod = string.Empty;

        public static void SetAlexaLightBarState(byte State, byte Speed, byte Brightness, byte Direction)
        {
            if (string.IsNullOrEmpty(_alexaLedControlMethod))
            {
                GetAlexaLedControlMethod();
            }

            byte[] parameters = new byte[] { WmiWrapper.ALEXA_LED_CONTROL_FUNCTION, State, Speed, Brightness, Direction, 0, 0, 0 };
            WmiWrapper.WmiCall(_alexaLedControlMethod, parameters);
        }

        public static void SetAlexaLightBarOff()
        {

            if (string.IsNullOrEmpty(_alexaLedControlMethod))
            {
                GetAlexaLedControlMethod();
            }

            WmiWrapper.WmiCall(_alexaLedControlMethod, OFF_PARAMETERS);
        }

        /// <summary>
        /// Each branch leaves a non-empty name, so the probe runs only on the first call. When
        /// neither method exists, the current name is used, and the later WmiCall ends in its catch
        /// and returns an empty array.
        /// </summary>
        private static void GetAlexaLedControlMethod()
        {
            if (WmiWrapper.DoesWmiMethodExist(WmiWrapper.ALEXA_LED_CONTROL_METHOD))
            {
                _alexaLedControlMethod = WmiWrapper.ALEXA_LED_CONTROL_METHOD;
            }
            else if (WmiWrapper.DoesWmiMethodExist(WmiWrapper.ALEXA_LED_CONTROL_METHOD_LEGACY))
            {
                _alexaLedControlMethod = WmiWrapper.ALEXA_LED_CONTROL_METHOD_LEGACY;
            }
            else
            {
                //Default to the current method
                _alexaLedControlMethod = WmiWrapper.ALEXA_LED_CONTROL_METHOD;
            }
        }
    }
}
