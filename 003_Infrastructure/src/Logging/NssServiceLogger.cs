/*
 * Writes service messages to a dedicated Windows event log, registering the event source under
 * that log on first construction so later entries can be written through it.
 */
using System.Diagnostics;

namespace Infrastructure.Logging
{
    public enum LogEventId
    {
        Information,
        Success,
        Error,
        Exception,
        ProcessEventInfo,
        WcfConnectionError,
        ErrorWmiCall,
        WARNING_WMI_CALL_FAILED,
        ErrorWcfOpeningSystemMonitorService,
        UnexpectedError
    }

    public class NssServiceLogger
    {
        private const string LOG_SOURCE = "IntelNucSoftwareStudioServiceLogSource";
        private const string LOG_NAME = "Intel NUC Software Studio Service Log";

        /// <summary>
        /// Shared by all instances; each construction replaces it with a new EventLog bound to the
        /// same source and log.
        /// </summary>
        private static EventLog _nssLog;

        public NssServiceLogger()
        {
            _nssLog = new EventLog();

            // The source is registered against the custom log only once; later constructions find
            // it already present.
            if (!EventLog.SourceExists(LOG_SOURCE))
            {
                EventLog.CreateEventSource(LOG_SOURCE, LOG_NAME);
            }

            _nssLog.Source = LOG_SOURCE;
            _nssLog.Log = LOG_NAME;
        }

        public void Log(string Message, LogEventId Id, EventLogEntryType Type = EventLogEntryType.Information)
        {
            // The enum value becomes the numeric event ID, e.g. ErrorWmiCall is written as 6.
            _nssLog.WriteEntry(Message, Type, (int)Id);
        }
    }
}
