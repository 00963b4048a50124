/*
 * Fixed HTTP addresses for the service's seven WCF endpoints, each on localhost with its own port
 * from 43562 to 43568 under NssService/service. These are compile-time constants, so assemblies
 * that reference them embed the values and must be rebuilt when one changes.
 */
namespace NucSoftwareStudioService.Wcf
{
    /// <summary>
    /// Houses the URI of each service endpoint.
    /// </summary>
    public static class WcfConstants
    {
        public const string ALEXA_STATE_SERVICE_URI = "http://localhost:43563/NssService/service/AlexaState";
        public const string ALEXA_SETTINGS_SERVICE_URI = "http://localhost:43562/NssService/service/AlexaSettings";
        public const string APP_SETTINGS_SERVICE_URI = "http://localhost:43564/NssService/service/AppSettings";
        public const string NUC_LED_SERVICE_URI = "http://localhost:43565/NssService/service/NucLed";
        public const string SYSTEM_MONITOR_SERVICE_URI = "http://localhost:43566/NssService/service/SystemMonitor";
        public const string NUC_ARDUINO_SERVICE_URI = "http://localhost:43567/NssService/service/Arduino";
        public const string PERFORMANCE_TUNING_SERVICE_URI = "http://localhost:43568/NssService/service/PerformanceTuning";
    }
}
