/*
 * Checks the on-screen hardware panel against readings taken directly through OpenHardwareMonitor.
 * The test runs the Unity host for a fixed number of frames, then compares the CPU and disk names,
 * each percentage label with its fill bar, the RAM label's unit, and which outfit object is
 * active.
 */
using System.Linq;
using OpenHardwareMonitor.Hardware;
using UnityEngine.UI;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class UnityScriptTests
    {
        private static void AssertFillMatchesPercentage(Text percentage, Image fill)
        {
            int shown = int.Parse(percentage.text.TrimEnd('%'));
            // The bar may run ahead of the label by up to one point, allowing for truncation, but
            // not behind it beyond float error. For example, a fill of 0.427 gives 42.7 against a
            // shown 42, a difference of 0.7, which passes.
            Assert.InRange(fill.fillAmount * 100 - shown, -0.01, 1);
        }

        [Fact]
        public void HardwareInfoShowsThisMachinesReadings()
        {
            var computer = new Computer { CPUEnabled = true, HDDEnabled = true };
            computer.Open();

            // Sixty frames at 0.1 s each amount to six seconds of simulated time.
            var tools = UnityHost.Program.Run(frames: 60, frameTime: 0.1f);

            Assert.Equal(computer.Hardware.First(h => h.HardwareType == HardwareType.CPU).Name, tools.CPU_NAME.text);
            // The CPU is matched on the first CPU entry, but the disk is matched on the last HDD
            // entry.
            Assert.Equal(computer.Hardware.Last(h => h.HardwareType == HardwareType.HDD).Name, tools.HDD_NAME.text);
            AssertFillMatchesPercentage(tools.CPU_USED_P, tools.CPU_SILDER);
            AssertFillMatchesPercentage(tools.RAM_USED_P, tools.RAM_SILDER);
            AssertFillMatchesPercentage(tools.HDD_TEMP_P, tools.HDD_SILDER);
            Assert.EndsWith(" G", tools.RAM_USED.text);
            // Exactly one of the three outfits may be active.
            Assert.Single(new[] { tools.BiJiNi, tools.TankTop, tools.Optimized }.Where(outfit => outfit.activeSelf));
        }
    }
}
