/*
 * Runs the InstallerUpdater tool under Mono in throwaway copies of the installer folder and checks
 * how it rewrites Product.wxs and NSSServiceInstaller.wixproj. Run copies the four files the tool
 * needs and can wrap Harvest.bat so that a shell filter edits the harvested out.wxs afterwards. It
 * returns the copy for the assertions. Each test gets a fresh copy, so the tool writes into that
 * copy and the tests start from the same files.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class InstallerUpdaterTests
    {
        private static readonly string Installer = Path.GetFullPath(Path.Combine(ServiceFixture.Folder, "../../../../../004_InstallerUpdater/installer"));

        /// <summary>Runs InstallerUpdater from the run folder of a copy of the installer files, harvesting the tests' build; a filter command then edits out.wxs.</summary>
        private static string Run(string argument, string harvestFilter = null)
        {
            string copy = Path.Combine(Path.GetTempPath(), "nss-installer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(copy, "bin"));
            foreach (string file in new[] { "Product.wxs", "NSSServiceInstaller.wixproj", "bin/InstallerUpdater.exe", "bin/Harvest.bat" })
                File.Copy(Path.Combine(Installer, file), Path.Combine(copy, file));
            if (harvestFilter != null)
            {
                File.Copy(Path.Combine(copy, "bin/Harvest.bat"), Path.Combine(copy, "bin/Harvest.orig"));
                // The new Harvest.bat is a shell script: it runs the original with bash and then
                // runs the filter, but only if the original succeeds.
                File.WriteAllText(Path.Combine(copy, "bin/Harvest.bat"), "#!/bin/sh\nbash Harvest.orig && " + harvestFilter + "\n");
            }
            var start = new ProcessStartInfo("mono", "InstallerUpdater.exe " + argument) { WorkingDirectory = Path.Combine(copy, "bin"), UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths case-insensitively and with
            // either slash. NSS_HARVEST_SOURCE points the harvest at the tests' own build.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["NSS_HARVEST_SOURCE"] = ServiceFixture.Folder;
            Process.Start(start).WaitForExit(60000);
            return copy;
        }

        [Fact]
        public void AVersionArgumentSplicesTheHarvestAndStampsTheVersion()
        {
            string copy = Run("2.1.0.7");

            string product = File.ReadAllText(Path.Combine(copy, "Product.wxs"));
            Assert.Contains("Version=\"2.1.0.7\"", product);
            // The old version must be gone from every place in the file, not just from the Product
            // element.
            Assert.DoesNotContain("1.0.0.0", product);
            Assert.Contains("Source=\"$(var.FileSourcePath)\\NucSoftwareStudioService.exe\"", product);
            Assert.Matches("<ComponentGroup Id=\"MyComponentGroup\">\\s*<ComponentRef Id=\"cmp1\" />", product);
            Assert.Contains("<ProductVersion>2.1.0.7</ProductVersion>", File.ReadAllText(Path.Combine(copy, "NSSServiceInstaller.wixproj")));
        }

        [Fact]
        public void AnArgumentWithoutAFourPartVersionLeavesTheVersions()
        {
            string copy = Run("2.1");

            string product = File.ReadAllText(Path.Combine(copy, "Product.wxs"));
            Assert.Contains("Version=\"1.0.0.0\"", product);
            Assert.Contains("NucSoftwareStudioService.exe", product);
            Assert.Contains("<ProductVersion>1.0.0.0</ProductVersion>", File.ReadAllText(Path.Combine(copy, "NSSServiceInstaller.wixproj")));
        }

        [Fact]
        public void AHarvestWithOtherLineEndingsLeavesTheInstallerFiles()
        {
            // With carriage returns stripped from out.wxs, the tool must leave Product.wxs exactly
            // as the original and the wixproj still at 1.0.0.0.
            string copy = Run("2.1.0.7", "sed -i 's/\\r$//' out.wxs");

            Assert.Equal(File.ReadAllText(Path.Combine(Installer, "Product.wxs")), File.ReadAllText(Path.Combine(copy, "Product.wxs")));
            Assert.Contains("<ProductVersion>1.0.0.0</ProductVersion>", File.ReadAllText(Path.Combine(copy, "NSSServiceInstaller.wixproj")));
        }
    }
}
