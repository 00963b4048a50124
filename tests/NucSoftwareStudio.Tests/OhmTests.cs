/*
 * Runs ohm.exe under mono in FILE mode and checks the JSON report it writes. Sensors are grouped
 * by hardware type under OutPutList, and each carries its id, type, parent names, current value,
 * value history and sensor identifier; a text report sits beside them. The report path is unique
 * per run, so a file left by an earlier run cannot satisfy the reads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class OhmTests
    {
        [Fact]
        public void FileJobWritesEachSensorUnderItsHardwareTypeWithItsPathAndValues()
        {
            string report = Path.Combine(Path.GetTempPath(), "ohm-" + Guid.NewGuid().ToString("N") + ".json");

            var ohm = Process.Start(new ProcessStartInfo("mono", "ohm.exe FILE " + report) { WorkingDirectory = ServiceFixture.Folder, UseShellExecute = false });
            ohm.WaitForExit(60000);

            var output = JObject.Parse(File.ReadAllText(report))["OutPutList"];
            var cpu = output["CPU"]["Items"];
            var total = cpu.Single(i => ((string)i["id"]).EndsWith("CPU Total (Load)"));
            Assert.Equal("CPU", (string)total["hwtype"]);
            Assert.Equal(new[] { (string)total["hwname"] }, total["parents"].Select(p => (string)p).ToArray());
            // The current value must equal the newest entry of the values history.
            Assert.Equal((float)total["value"], (float)total["values"].Last());
            Assert.Equal("/cpu/0/load/0", (string)total["identifier"]);
            Assert.Equal(new[] { "Generic Memory Memory (Load)", "Generic Memory Used Memory (Data)", "Generic Memory Available Memory (Data)" },
                output["RAM"]["Items"].Select(i => (string)i["id"]).ToArray());
            Assert.All(output["HDD"]["Items"], i => Assert.Equal("HDD", (string)i["hwtype"]));
            Assert.Empty(output["GpuNvidia"]["Items"]);
            Assert.Contains("CPU Total (Load)", (string)output["reportData"]["Report"]);
        }
    }
}
