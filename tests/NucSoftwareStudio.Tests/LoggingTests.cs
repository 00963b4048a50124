/*
 * Checks that NssServiceLogger writes an event-log entry with the given message, type and event
 * id, read back through System.Diagnostics.EventLog from a fresh local store. The assembly
 * attribute here turns off parallel runs for the whole test assembly, so tests run one at a time
 * while this one changes a process-wide environment variable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Infrastructure.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NucSoftwareStudio.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void LogWritesAnEntryThatTheEventLogReadsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nss-eventlog-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            string message = "logged " + Guid.NewGuid();

            new NssServiceLogger().Log(message, LogEventId.WcfConnectionError, EventLogEntryType.Warning);

            // The store folder is new, so Single holds only if the logger wrote exactly one entry.
            var entry = new EventLog("Intel NUC Software Studio Service Log").Entries.Cast<EventLogEntry>().Single();
            Assert.Equal(message, entry.Message);
            Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
            Assert.Equal((long)LogEventId.WcfConnectionError, entry.InstanceId);
        }
    }
}
