/*
 * Shared values for the Alexa LED integration. They give the registry location and value name
 * under which the state-handler library path is registered, along with speed, brightness and
 * direction limits and the LED state codes 1 to 17. AlexaStateToSetting maps an Alexa state to one
 * of those codes. Any state without its own case maps to BLANK.
 */
namespace NucSoftwareStudioService.LedControl.Models
{
    public static class AlexaConstants
    {
        /// <summary>
        /// WOW6432Node is the 32-bit registry view on 64-bit Windows. ServiceLedManager writes the
        /// handler's full path here under the Extension value.
        /// </summary>
        public const string ALEXA_EXTENSION_REGISTRY_KEY = "Software\\WOW6432Node\\Amazon\\Alexa";
        public const string ALEXA_EXTENSION_KEY_NAME = "Extension";
        public const string ALEXA_STATE_HANDLER_LIBRARY = "NssAlexaStateHandler.dll";

        /// <summary>
        /// MIN_SPEED is numerically larger than MAX_SPEED, so a range check must test 1 to 10
        /// rather than MIN_SPEED &lt;= v &lt;= MAX_SPEED.
        /// </summary>
        public const byte MIN_SPEED = 10;
        public const byte MAX_SPEED = 1;
        public const byte DEFAULT_SPEED = 5;

        public const byte MIN_BRIGHTNESS = 1;
        public const byte MAX_BRIGHTNESS = 100;
        public const byte DEFAULT_BRIGHTNESS = 100;

        /// <summary>
        /// CENTER (3) equals the direction default in AlexaAnimationSettings.
        /// </summary>
        public const byte LEFT = 1;
        public const byte RIGHT = 2;
        public const byte CENTER = 3;
        public const byte DEFAULT_DIRECTION = CENTER;

        /// <summary>
        /// These are static readonly, not const, so they cannot serve as switch case labels.
        /// </summary>
        public static readonly byte BLANK = 1;
        public static readonly byte ACTIVE_WAKING = 2;
        public static readonly byte ACTIVE_DIRECTION = 3;
        public static readonly byte ACTIVE_ENDING = 4;
        public static readonly byte ACTIVE_THINKING = 5;
        public static readonly byte ACTIVE_TALKING = 6;
        public static readonly byte MICS_OFF_START = 7;
        public static readonly byte MICS_OFF = 8;
        public static readonly byte MICS_OFF_END = 9;
        public static readonly byte ALERT = 10;
        public static readonly byte ALERT_SHORT = 11;
        public static readonly byte NOTIFICATION_INCOMING = 12;
        public static readonly byte NOTIFICATION_UNHEARD = 13;
        public static readonly byte DO_NOT_DISTURB = 14;
        public static readonly byte BLUETOOTH_CONNECT = 15;
        public static readonly byte BLUETOOTH_DISCONNECT = 16;
        public static readonly byte ERROR = 17;

        /// <summary>
        /// For example, ListeningBegin gives 2 and ListeningIdle gives 3. ACTIVE_ENDING, the
        /// MICS_OFF start and end codes, the alerts and the Bluetooth codes are never returned
        /// here.
        /// </summary>
        public static byte AlexaStateToSetting(Alexa.Extensions.AlexaState alexaState)
        {
            switch (alexaState)
            {
                case Alexa.Extensions.AlexaState.ListeningIdle:
                    return ACTIVE_DIRECTION;
                case Alexa.Extensions.AlexaState.ListeningBegin:
                    return ACTIVE_WAKING;
                case Alexa.Extensions.AlexaState.Quiet:
                    return DO_NOT_DISTURB;
                case Alexa.Extensions.AlexaState.ListeningDisabled:
                    return MICS_OFF;
                case Alexa.Extensions.AlexaState.NotificationsIncoming:
                    return NOTIFICATION_INCOMING;
                case Alexa.Extensions.AlexaState.NotificationsUnhead:
                    return NOTIFICATION_UNHEARD;
                case Alexa.Extensions.AlexaState.SpeakingBegin:
                    return ACTIVE_TALKING;
                case Alexa.Extensions.AlexaState.Error:
                    return ERROR;
                case Alexa.Extensions.AlexaState.ThinkingBegin:
                    return ACTIVE_THINKING;
                default:
                    return BLANK;
            }
        }
    }
}
