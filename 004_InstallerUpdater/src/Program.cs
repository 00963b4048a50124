/*
 * Runs Harvest.bat in the working directory, then copies the directory and component-group
 * sections of its out.wxs output into ..\Product.wxs, rewriting SourceDir paths to
 * $(var.FileSourcePath). When the first argument contains a four-part version, it also sets every
 * Version="a.b.c.d" attribute in Product.wxs and the ProductVersion element of the .wixproj. Each
 * step runs in order inside one try block, and any failure prints the exception and sets exit code
 * 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace InstallerUpdater
{
    class Program
    {
        const string OUTPUT_PATH = @"..\Product.wxs";
        const string INPUT_PATH = @"out.wxs";
        const string HARVEST_BAT_PATH = @"Harvest.bat";
        const string PROJ_PATH = @"..\NSSServiceInstaller.wixproj";

        const string VER_PATTERN = @"\d+\.\d+\.\d+\.\d+"; 
        const string VER_FIND_PATTERN = "Version=\"\\d+\\.\\d+\\.\\d+\\.\\d+\"";

        const string PROJ_VER_PATTERN = "(?<=<ProductVersion>)([\\S\\s]+)(?=</ProductVersion>)";
        /// <summary>
        /// The lookahead requires a literal CRLF and eight spaces before &lt;/DirectoryRef&gt;, so
        /// the harvest output must keep that exact line ending and indentation or the match fails
        /// and the update stops before any file is written.
        /// </summary>
        const string SRC_DIR_PATTERN = "(?<=Name=\"Package\">)([\\S\\s]+)(?=</Directory>\r\n        </DirectoryRef>)";
        /// <summary>
        /// The greedy [\S\s]+ runs to the last &lt;/DirectoryRef&gt; in the file, not the first
        /// after INSTALLFOLDER.
        /// </summary>
        const string BUILD_DIR_PATTERN = "(?<=Id=\"INSTALLFOLDER\">)([\\S\\s]+)(?=</DirectoryRef>)";
        const string CMP_GRP_PATTERN = "(?<=Id=\"MyComponentGroup\">)([\\S\\s]+)(?=</ComponentGroup>)";

        static void Main(string[] args)
        {
             
            string version = (args.Length == 0) ? string.Empty : args[0];

            Match match = Regex.Match(version, VER_PATTERN);
            version = (match.Success) ? match.Value : string.Empty;

            try
            {


                string curDir = Directory.GetCurrentDirectory();
                Process proc = new Process();
                proc.StartInfo.WorkingDirectory = curDir;
                proc.StartInfo.FileName = HARVEST_BAT_PATH;
                proc.StartInfo.CreateNoWindow = false;
                proc.Start();
                proc.WaitForExit();
                // A nonzero exit stops the run before out.wxs is read, so no file is touched.
                if (proc.ExitCode != 0)
                    throw new Exception("Harvest.bat failed with exit code " + proc.ExitCode);
                
                Console.WriteLine("Run Harvest.bat success!");

                string input_txt = File.ReadAllText(INPUT_PATH);
                string replace_dir = GetString(input_txt, SRC_DIR_PATTERN)
                                    .Replace(@"SourceDir\Service\", "$(var.FileSourcePath)\\Service\\")
                                    .Replace(@"SourceDir\", "$(var.FileSourcePath)\\");

                string replace_comp = GetString(input_txt, CMP_GRP_PATTERN);
                // An empty extraction would blank the Product.wxs sections, so the run stops here
                // before anything is written.
                if (replace_dir.Length == 0 || replace_comp.Length == 0)
                    throw new InvalidDataException(INPUT_PATH + " does not have the harvest layout; nothing is updated.");

                string out_txt = File.ReadAllText(OUTPUT_PATH);
                // The directory block is replaced before the component group.
                string output = Regex.Replace(Regex.Replace(out_txt, BUILD_DIR_PATTERN, replace_dir), CMP_GRP_PATTERN, replace_comp);

                if (!string.IsNullOrEmpty(version))
                {
                    match = Regex.Match(output, VER_FIND_PATTERN);
                    string wix_ver = (match.Success) ? match.Value : string.Empty;
                    wix_ver = Regex.Replace(wix_ver, VER_PATTERN, version);
                    output = Regex.Replace(output, VER_FIND_PATTERN, wix_ver);

                    // The .wixproj is written before Product.wxs, so a later failure leaves the
                    // project version already changed.
                    string wixproj = File.ReadAllText(PROJ_PATH);
                    wixproj = Regex.Replace(wixproj, PROJ_VER_PATTERN, version);
                    File.WriteAllText(PROJ_PATH, wixproj);
                    Console.WriteLine("Update ..\\NSSServiceInstaller.wixproj success!");
                }


                File.WriteAllText(OUTPUT_PATH, output);
                Console.WriteLine("Update ..\\Product.wxs success!");

            }
            catch (Exception ex)
            {
                // The files written before the failure stay changed; the exit code tells the build.
                Console.WriteLine(ex.ToString());
                Environment.ExitCode = 1;
            }


        }

        /// <summary>
        /// Returns the first match of the pattern, or an empty string when there is none.
        /// </summary>
        private static string GetString(string input, string regexPattern)
        {
            Match match = Regex.Match(input, regexPattern);
            return (match.Success) ? match.Value : string.Empty;
        }

    }
}
