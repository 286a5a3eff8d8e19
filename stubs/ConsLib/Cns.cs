// Stand-in for the ConsLib console library, which cannot be had here. It is written from hGen's
// calls alone and holds only the members that hGen uses: console reporting, the command line
// (CommandLine.cs), the XML configuration (Config.cs), folders and running tools.
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace ConsLib
{
    /// <summary>
    /// Console constants, reporting and helpers shared by a console program.
    /// </summary>
    public static class Cns
    {
        /// <summary>
        /// When the command line shows its help by itself.
        /// </summary>
        public enum CmdLnHelpOption
        {
            Never,
            OnError
        }

        public const string newLn = "\r\n";
        public const string backslash = "\\";
        public const string emptyStr = "";
        public const string fullDateFormat = "dddd, MMMM d, yyyy  HH:mm:ss";

        /// <summary>
        /// The lines of the program's usage text, printed by ShowCmdLineHelp.
        /// </summary>
        public static string[] CmdLnHelp;

        /// <summary>
        /// The program's command line, defined and parsed by the program.
        /// </summary>
        public static CommandLine cmdLn;

        /// <summary>
        /// The configuration read by LoadConfigFile.
        /// </summary>
        public static Config config;

        // The usage text is printed once in a run, however many failures ask for it.
        private static bool helpShown;

        public static void InitializeCns()
        {
            helpShown = false;
            config = null;
        }

        public static void CloseCns()
        {
            Console.Out.Flush();
        }

        /// <summary>
        /// The banner: the program's name and version over a double line, ending in a new line.
        /// </summary>
        public static string BannerString(string appName, string version)
        {
            return " " + appName + "  --  " + version + newLn + doubleLine() + newLn;
        }

        public static string singleLine()
        {
            return " " + new string('-', 78);
        }

        public static string doubleLine()
        {
            return " " + new string('=', 78);
        }

        public static void ShowCmdLineHelp()
        {
            if (helpShown || CmdLnHelp == null)
            {
                return;
            }
            helpShown = true;
            foreach (string line in CmdLnHelp)
            {
                Console.WriteLine(line);
            }
        }

        public static void Report(string msg)
        {
            Console.WriteLine(msg);
        }

        /// <summary>
        /// An error that stops the run.
        /// </summary>
        public static void ReportError(string msg)
        {
            Console.WriteLine(" ERROR: " + msg);
        }

        /// <summary>
        /// A problem that the run goes on past.
        /// </summary>
        public static void ReportProblem(string msg)
        {
            Console.WriteLine(" PROBLEM: " + msg);
        }

        public static void ReportException(string msg, string exMsg)
        {
            ReportError(msg + newLn + "   (" + exMsg + ")");
        }

        public static void ReportProblemException(string msg, string exMsg)
        {
            ReportProblem(msg + newLn + "   (" + exMsg + ")");
        }

        /// <summary>
        /// Loads 'config' from a configuration file; verbose lists what was loaded.
        /// </summary>
        public static bool LoadConfigFile(string file, bool verbose)
        {
            try
            {
                config = new Config(file);
            }
            catch (Exception ex)
            {
                ReportException("Could not load the configuration file:" + newLn + file, ex.Message);
                return false;
            }
            if (verbose)
            {
                foreach (ConfigPath p in config.folderList.Values)
                {
                    Report("  folder " + p.id + " = " + p.fullPath);
                }
                foreach (ConfigPath p in config.fileList.Values)
                {
                    Report("  file " + p.id + " = " + p.fullPath);
                }
            }
            return true;
        }

        /// <summary>
        /// Makes sure a folder exists, creating it when allowed; 'empty' first removes what is in it.
        /// </summary>
        public static bool EstablishFolder(string path, string description, bool create, bool empty)
        {
            try
            {
                if (empty && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                if (!Directory.Exists(path))
                {
                    if (!create)
                    {
                        ReportError("The " + description + " folder does not exist:" + newLn + path);
                        return false;
                    }
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                ReportException("Could not establish the " + description + " folder:" + newLn + path, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs a program and waits for it. The handlers, when given, receive its output and errors;
        /// otherwise they go to this console. True only when it exits with 0 in time.
        /// </summary>
        public static bool runProcess(string exe, string args, string workingDir,
            DataReceivedEventHandler outputHandler, DataReceivedEventHandler errorHandler,
            int timeoutSecs, bool showWindow)
        {
            try
            {
                using (Process proc = new Process())
                {
                    proc.StartInfo = new ProcessStartInfo(exe, args);
                    proc.StartInfo.WorkingDirectory = workingDir;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = !showWindow;
                    proc.StartInfo.RedirectStandardOutput = outputHandler != null;
                    proc.StartInfo.RedirectStandardError = errorHandler != null;
                    if (outputHandler != null)
                    {
                        proc.OutputDataReceived += outputHandler;
                    }
                    if (errorHandler != null)
                    {
                        proc.ErrorDataReceived += errorHandler;
                    }
                    proc.Start();
                    if (outputHandler != null)
                    {
                        proc.BeginOutputReadLine();
                    }
                    if (errorHandler != null)
                    {
                        proc.BeginErrorReadLine();
                    }
                    if (!proc.WaitForExit(timeoutSecs * 1000))
                    {
                        proc.Kill();
                        ReportError(Path.GetFileName(exe) + " did not finish within " + timeoutSecs + " seconds.");
                        return false;
                    }
                    if (proc.ExitCode != 0)
                    {
                        ReportError(Path.GetFileName(exe) + " failed with exit code " + proc.ExitCode + ":" + newLn + exe + " " + args);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ReportException("Could not run:" + newLn + exe + " " + args, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The value of a node's attribute, or null when the node or the attribute is missing.
        /// </summary>
        public static string getXmlAttribute(XmlNode node, string name)
        {
            if (node == null || node.Attributes == null)
            {
                return null;
            }
            XmlAttribute attr = node.Attributes[name];
            return attr == null ? null : attr.Value;
        }
    }
}
