/*
 * Writes test-supplied data as JSON into a fresh temporary folder. It then publishes that file's
 * path, and a journal path beside it, through process-wide environment variables.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace NucSoftwareStudio.Tests
{
    /// <summary>Points the WMI stand-in, in this process, at data that a test writes.</summary>
    public static class WmiData
    {
        /// <summary>
        /// Holds the journal path from the latest Use call, and is null before the first call.
        /// </summary>
        public static string Journal;

        public static void Use(string json)
        {
            string dir = Path.Combine(Path.GetTempPath(), "nss-wmi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Parsing accepts the relaxed syntax the tests write, such as unquoted keys and single
            // quotes, and saves it as standard JSON.
            File.WriteAllText(Path.Combine(dir, "data.json"), JObject.Parse(json).ToString());
            Journal = Path.Combine(dir, "journal.log");
            Environment.SetEnvironmentVariable("NSS_WMI_DATA", Path.Combine(dir, "data.json"));
            Environment.SetEnvironmentVariable("NSS_WMI_JOURNAL", Journal);
        }

        public static string ReadJournal() => File.Exists(Journal) ? File.ReadAllText(Journal) : string.Empty;
    }
}
