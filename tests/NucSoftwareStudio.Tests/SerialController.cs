/*
 * Starts start.sh from the test folder with a target folder as its argument, handing it a journal
 * path through NSS_SERIAL_JOURNAL. It then waits up to about ten seconds, in 100 ms steps, for
 * com7 to appear in that folder, and goes on without error if it never does. Dispose kills the
 * script and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace NucSoftwareStudio.Tests
{
    /// <summary>Runs the serial LED controller stand-in (start.sh) with its port linked as com7 in a folder.</summary>
    public sealed class SerialController : IDisposable
    {
        private readonly Process _socat;

        public SerialController(string folder)
        {
            Journal = Path.Combine(folder, "serial-journal.log");
            // The old journal is deleted first, so ReadJournal shows only this run's traffic.
            File.Delete(Journal);
            var start = new ProcessStartInfo(Path.Combine(ServiceFixture.Folder, "start.sh"), folder) { UseShellExecute = false };
            start.EnvironmentVariables["NSS_SERIAL_JOURNAL"] = Journal;
            _socat = Process.Start(start);
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(folder, "com7")); i++)
                Thread.Sleep(100);
        }

        public string Journal { get; }

        public string ReadJournal() => File.Exists(Journal) ? File.ReadAllText(Journal) : string.Empty;

        public void Dispose()
        {
            _socat.Kill();
            _socat.WaitForExit();
        }
    }
}
