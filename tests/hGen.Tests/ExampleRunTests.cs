/*
 * Runs hGen on the repository's example twice, once through cDoc and once through MRefBuilder, and
 * checks the console summary and the report files. The cDoc run happens only once, in the CDocRun
 * fixture, which xUnit builds before the first test of ExampleRunTests and shares with every test
 * there. The MRefBuilder test starts its own process and expects every report to equal the
 * fixture's text.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace hGenNameSpace.Tests
{
    /// <summary>
    /// One run of hGen on the example through cDoc, shared by the tests.
    /// </summary>
    public class CDocRun
    {
        public readonly string Build;
        public readonly string Output;
        public readonly int ExitCode;

        /// <summary>
        /// The process runs in the constructor, so the fixture's fields are set once; with no /b
        /// and no build-number variable the tests expect the folder hGen_Build_1001.
        /// </summary>
        public CDocRun()
        {
            string outRoot = HGenProcess.NewTempFolder();
            ExitCode = HGenProcess.Run("/c " + HGenProcess.WriteConfig(outRoot), out Output);
            Build = Path.Combine(outRoot, "hGen_Build_1001");
        }

        /// <summary>
        /// Reads a report by its base name: for example, Report("ChangesReport") reads
        /// ChangesReport.txt in the build folder.
        /// </summary>
        public string Report(string name)
        {
            return File.ReadAllText(Path.Combine(Build, name + ".txt"));
        }
    }

    /// <summary>
    /// Jobs 3 to 9: every report of a run on the example, through cDoc and through mRefBuilder.
    /// </summary>
    public class ExampleRunTests : IClassFixture<CDocRun>
    {
        /// <summary>
        /// The six report base names, looped over by both tests.
        /// </summary>
        private static readonly string[] reports = { "ChangesReport", "NewItemsReport", "NotInTocReport",
            "NotInAssmbReport", "DuplicatePagesReport", "AddRemoveMatches" };

        private readonly CDocRun run;

        public ExampleRunTests(CDocRun run)
        {
            this.run = run;
        }

        [Fact]
        public void RunThroughCDocWritesEveryReport()
        {
            // The output is passed as the message, so a failing run shows hGen's log.
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("hGen run succeeded", run.Output);
            Assert.Contains("Syntax Changes Report   (1 items)", run.Output);
            Assert.Contains("New Items Not Previously Documented   (3 items)", run.Output);
            Assert.Contains("Reference Pages NOT Appearing in the Table of Contents   (1 items)", run.Output);
            Assert.Contains("Documented Items NOT Found in the Assemblies   (2 items)", run.Output);
            Assert.Contains("Duplicate Reference Pages Report   (1 items)", run.Output);
            Assert.Contains("Report of Add/Remove Matches   (3 items)", run.Output);

            string changes = run.Report("ChangesReport");
            Assert.Contains("Teeth_Gear", changes);
            // The report line gives the XPath, the attribute name and the value from the code and
            // from the docs; here the field type differs, Int64 against Int32.
            Assert.Contains("XPath=\"syntax/field/\",  Name=\"type\",  code=\"System.Int64\",  docs=\"System.Int32\"", changes);

            string added = run.Report("NewItemsReport");
            // The trailing tab ends the member ID, so a longer ID that starts with the same text
            // cannot satisfy the check.
            Assert.Contains("M:Widgets.Widget.Reset\t", added);
            Assert.Contains("M:Widgets.Widget.Spin(System.Int32)\t", added);
            Assert.Contains("M:Widgets.Widget.Spin(System.Int32,System.Int32)\t", added);

            Assert.Contains("Size_Widget", run.Report("NotInTocReport"));
            string notInAssmb = run.Report("NotInAssmbReport");
            Assert.Contains("Color_Widget", notInAssmb);
            Assert.Contains("Spin_Widget", notInAssmb);
            Assert.Contains("ctor_Widget", run.Report("DuplicatePagesReport"));
            string matches = run.Report("AddRemoveMatches");
            Assert.Contains("Context: Widget: Spin", matches);
            // Counts report lines that start with Spin_ after trimming, so exactly three page
            // names must be listed for the Spin context.
            Assert.Equal(3, matches.Split('\n').Count(line => line.Trim().StartsWith("Spin_")));

            // The ignored root's page and the internal member are in no report.
            foreach (string report in reports)
            {
                Assert.DoesNotContain("Paint", run.Report(report));
                Assert.DoesNotContain("Tune", run.Report(report));
            }

            // Skeleton pages are written under RefPages by namespace, kind and class. The new
            // Reset page must carry the refPage.xsl stylesheet instruction and a xanx root with no
            // attributes, and it must name the function.
            string classFolder = Path.Combine(run.Build, "RefPages", "Widgets", "classes");
            Assert.True(File.Exists(Path.Combine(classFolder, "Gear", "Teeth_Gear.xml")));
            XmlDocument skeleton = new XmlDocument();
            skeleton.Load(Path.Combine(classFolder, "Widget", "Reset_Widget.xml"));
            Assert.Contains("refPage.xsl", skeleton.SelectSingleNode("processing-instruction('xml-stylesheet')").Value);
            Assert.Equal(0, skeleton.DocumentElement.Attributes.Count);
            Assert.Equal("Reset", skeleton.SelectSingleNode("/xanx/syntax/func/@name").Value);
        }

        [Fact]
        public void RunThroughMRefGivesTheSameReports()
        {
            string outRoot = HGenProcess.NewTempFolder();
            string output;
            int exitCode = HGenProcess.Run("/c " + HGenProcess.WriteConfig(outRoot, true), out output);

            Assert.True(exitCode == 0, output);
            Assert.Contains("Using mRef on:  Widgets.dll", output);
            string build = Path.Combine(outRoot, "hGen_Build_1001");
            foreach (string report in reports)
            {
                // Each report must match the cDoc run's text exactly, so both ways of reading the
                // assembly must give the same reports.
                Assert.Equal(run.Report(report), File.ReadAllText(Path.Combine(build, report + ".txt")));
            }
        }
    }
}
