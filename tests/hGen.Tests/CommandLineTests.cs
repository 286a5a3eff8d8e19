/*
 * Runs hGen.exe with bad and good arguments and checks the exit code, the error text and the usage
 * banner. It then checks that a build number, given by /b or by the SpoBuildNumber variable, names
 * the output folder, and that the run clears stale pages from RefPages and creates the
 * intermediate XML folders.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace hGenNameSpace.Tests
{
    /// <summary>
    /// Jobs 1 and 2: the command line, the configuration and the output folders.
    /// </summary>
    public class CommandLineTests
    {
        [Theory]
        [InlineData("/c nothere.xml", "Could not locate the specified configuration file")]
        [InlineData("-x 5", "Unknown command-line argument: -x")]
        [InlineData("/c", "The /c argument needs a value")]
        public void BadArgumentIsReportedWithTheUsageOnce(string args, string message)
        {
            string output;
            int exitCode = HGenProcess.Run(args, out output);

            Assert.Equal(1, exitCode);
            Assert.Contains(message, output);
            // Assert.Single fails if the usage line appears twice, so an error must print the
            // usage exactly once; the brackets are escaped because they are regex metacharacters.
            Assert.Single(Regex.Matches(output, @"Usage:  hGen \[/b build-number\]"));
        }

        [Fact]
        public void BuildNumberNamesTheOutputFolders()
        {
            string outRoot = HGenProcess.NewTempFolder();
            string config = HGenProcess.WriteConfig(outRoot);
            // A leftover page from an earlier run, which the run must delete while keeping the
            // RefPages folder.
            string stale = Path.Combine(outRoot, "hGen_Build_58283", "RefPages", "stale.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "<left/>");
            string output;

            // Build 58283 has no assembly folder, so the run stops once the folders are made.
            HGenProcess.Run("/b 58283 -c \"" + config + "\"", out output);

            string build = Path.Combine(outRoot, "hGen_Build_58283");
            Assert.True(Directory.Exists(Path.Combine(build, "RefPages")), output);
            Assert.False(File.Exists(stale));
            foreach (string sub in new[] { "mRef_XML", "cDoc_XML", "xanx_XML" })
            {
                Assert.True(Directory.Exists(Path.Combine(build, "IntermediateXML", sub)), sub);
            }
            Assert.Contains("Specified assembly file does not exist", output);

            // No /b this time, so the SpoBuildNumber variable, passed as 4711, must name the
            // folder; the config is given with /c here and with -c above.
            HGenProcess.Run("/c " + config, out output, "4711");
            Assert.True(Directory.Exists(Path.Combine(outRoot, "hGen_Build_4711", "RefPages")), output);
        }
    }
}
