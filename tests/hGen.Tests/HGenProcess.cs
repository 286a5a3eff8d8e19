/*
 * Starts the built hGen.exe as a child process from the repository root and returns its exit code
 * and combined output. It also prepares each run's own output folder and configuration copy.
 * RepoRoot is found once, and Exe and the source configuration are resolved from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace hGenNameSpace.Tests
{
    /// <summary>
    /// Runs the built hGen.exe from the repository's root, as the README starts it.
    /// </summary>
    public static class HGenProcess
    {
        public static readonly string RepoRoot = FindRepoRoot();

        public static readonly string Exe = Path.Combine(RepoRoot, "src", "bin", "Debug", "net48", "hGen.exe");

        public static int Run(string args, out string output, string buildNumberVar = null)
        {
            ProcessStartInfo psi = new ProcessStartInfo(Exe, args);
            psi.WorkingDirectory = RepoRoot;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // Setting SpoBuildNumber even when no value is given replaces any value inherited from
            // the test process; only callers passing buildNumberVar supply one.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["SpoBuildNumber"] = buildNumberVar ?? "";
            using (Process proc = Process.Start(psi))
            {
                // Standard error is drained asynchronously while standard output is read, so
                // neither pipe can fill and block the child; output is stdout followed by stderr.
                var stderr = proc.StandardError.ReadToEndAsync();
                output = proc.StandardOutput.ReadToEnd() + stderr.Result;
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }

        /// <summary>
        /// Writes a copy of the default configuration whose output root is outRoot; with mRef, the
        /// example's assembly goes through MRefBuilder.
        /// </summary>
        public static string WriteConfig(string outRoot, bool mRef = false)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(RepoRoot, "src", "hGenConfig.xml"));
            // Only the hGenOutputRoot folder changes, so every other setting stays the repository
            // default.
            doc.SelectSingleNode("//folder[@id='hGenOutputRoot']").InnerText = outRoot + Path.DirectorySeparatorChar;
            if (mRef)
            {
                ((XmlElement)doc.SelectSingleNode("//file[@type='assembly']")).SetAttribute("info", "mRef");
            }
            string file = Path.Combine(outRoot, "hGenConfig.xml");
            // NewTempFolder only builds a path, so the folder is created here before the save.
            Directory.CreateDirectory(outRoot);
            doc.Save(file);
            return file;
        }

        public static string NewTempFolder()
        {
            // Builds a unique path without creating it; the N format gives 32 hex digits without
            // hyphens.
            return Path.Combine(Path.GetTempPath(), "hGenTest_" + Guid.NewGuid().ToString("N"));
        }

        private static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Precondition: hGen.slnx lies in an ancestor of the test binaries' folder. TrimEnd
            // drops the trailing separator so that GetDirectoryName goes up one level.
            while (!File.Exists(Path.Combine(dir, "hGen.slnx")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }
}
