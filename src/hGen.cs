/*
 * Compares the API surface reflected from a configured set of assemblies with a tree of XML
 * reference-page sources and the HTML Help .hxt table-of-contents files, then writes page
 * skeletons and paired text/HTML reports. Main runs a fixed sequence: read the configuration,
 * resolve the build number and output folders, catalog the doc-source pages, mark the pages
 * reached from each .hxt file, reflect and transform each assembly into xanx XML, and compare each
 * xanx node against the catalog. All state lives in public static fields, chiefly refPgs, which is
 * keyed by page base name and which each pass stamps with its own index (iDocSrcRoot, iTocFile,
 * iAssembly) for the reports to read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.Xml.Xsl;
using ConsLib;
using hGenNameSpace;

namespace hGenNameSpace
{
    // hGen class defines hGen's Variables and Methods.
    public class hGen
    {
        #region Methods
        // Main defines hGen's Methods.
        private static int Main(string[] args)
        {
            // Initialize ConsLib 'Cns' constants.
            Cns.InitializeCns();

            // The banner is kept in a field because StartReport writes it again at the head of
            // every text report.
            hGenBannerStr = Cns.BannerString(hGenAppName, hGenVerStr);
            Console.Write(Cns.newLn + hGenBannerStr);

            // Set up to handle command-line arguments...
            Cns.CmdLnHelp = new string[]
{
@"
 Usage:  hGen [/b build-number] [/c config file]
 ------",
"  --  Compares managed assemblies to the associated reference documentation,\r\n      and reports differences.\r\n",
"  --  Takes optionally a /b or -b argument, followed by a build number (for\r\n      example, \"-b 58283\").\r\n",
@"  --  Takes optionally a /c or -c argument, which specifies a ConsLib-style XML
      configuration file (if no argument is present, hGen looks for a default
      file named 'hGenConfig.xml' in the folder where its executable file is
      located).  A configuration file for hGen must contain the following:
",
@"      FOLDERS
      -------",
@"       --  A <folder id=""hGenOutputRoot""> element identifying the root
           hGen output folder.  Output will be written to a folder beneath
           this one with a name corresponding to the assembly build number.
",
@"       --  A <folder id=""dxRoot""> element identifying the root Sandcastle
           folder, used for finding the mRefBuilder tool and associated XSLT.
           Generally set using envVar=""DXROOT"", set by the Sandcastle install.
",
@"       --  A series of <folder> elements that together identify the path(s)
           where the assembly DLLs to be documented are located.  These are:
",
@"           --  A <folder id=""AssemblyRoot""> element identifying the root path
               for assemblies, up to but not including the Build Number.
",
@"           --  A <folder id=""BuildRoot""> element.  This is normally an empty
               element whose folder name is set by the -b command-line argument,
               or optionally by the ""SpoBuildNumber"" environment variable,
               and whose rootId=""AssemblyRoot"".  Note that a -b argument value
               takes precedence over any other setting.
",
@"           --  A <folder id=""ReleaseRoot""> element identifying the path from
               the build number down to where the Client and Server elements
               diverge. Its rootId=""BuildRoot"".
",
@"           --  A <folder id=""ClientRoot""> element identifying the path elements
               from the release root down to the folder in which Client assemblies
               reside.  Its rootId=""ReleaseRoot"".
",
@"           --  A <folder id=""ServerRoot""> element identifying the path elements
               from the release root down to the folder in which Server assemblies
               reside.  Its rootId=""ReleaseRoot"".
",
@"       --  One or more rootId folders for documentation reference pages source
           files, with type=""docSources"".
",
@"      FILES
      -----",
@"       --  A <file id=""cDocExe""> element identifying the location of cDoc.exe.
",
@"       --  A <file id=""mRefBuilderExe"" rootid=""dxRoot""> element identifying
           the location of mRefBuilder.exe.
",
@"       --  A <file id=""mRefToCDocMLXsl"" rootId=""dxRoot""> element identifying
           the location of the XSLT file used to transform mRefBuilder XML into
           CDoc XML (normally ""ProductionTransforms\ReflectionToCDocML.xsl"").
",
@"       --  A <file id=""xGenXsl""> element identifying the location of the XSLT
           file used to transform cDoc XML to Xanx XML (this is normally
           the xGen.xsl file located in the xGen tool project).
",
@"       --  A <file id=""htmlXsl""> element identifying the XSLT file to be used
           to transform reference pages into HTML files (for the .NET Micro
           Framework SDK, for example, this is the 'PSDK.xsl' file).
",
@"       --  One or more <file> elements with type=""hxtFile"", identifying .hxt
           table-of-contents files for .hxs HTML Help 2.0 help files.
",
@"       --  One or more <file> elements with type=""assembly"", identifying .dll
           files to be processed and compared with the documentation.  These
           elements may optionally have an info=""mRef"" attribute, indicating
           that they should be processed using mRefBuilder rather than CDoc.
           Using mRefBuilder is slower because more transformation must occur,
           but will work on DLLs that CDoc cannot reflect over.
",
@"      STRINGS
      -------",
@"       --  Each .hxt file specified above must have one or more corresponding
           string elements that specify the HTML file name at the rootId of a
           reference-page section in the .hxt file.  The id should be unique
           among string elements, it should have type=""refRoot"", and should
           have an 'info' attribute whose value is equal to the 'id' of the
           .hxt file to which it applies.
",
Cns.singleLine(),
@" Operation:
 ----------
",
@"  --  hGen starts by cataloging the files contained in the documentation source
      tree that starts at the ref-page rootId folder provided in the config file.
",
@"  --  It also goes through all the HTML pages listed under the reference-page root
      nodes in the .hxt table-of-contents files specified in the config file.
",
@"  --  hGen then runs cDoc or mRefBuilder against each DLL specified, generates
      xanx XML files from the reflection output, and compares the result to what
      is currently in the documentation.
",
@"  --  It generates new ref pages for any elements not yet present in the docs,
      and places them in a folder under the hGen output folder that has as its
      name the most recent Last-Modified date of any assembly being processed.
",
@"  --  It also generates text and HTML versions of four up to four different
      reports, detailing differences between the assemblies and documentation:
",
@"      --  Syntax Changes Report
            (in files: ChangesReport.htm and ChangesReport.txt)
",
@"      --  New Items Not Previously Documented
            (in files: NewItemsReport.htm and NewItemsReport.txt)
",
@"      --  Documented Items NOT Found in the Assemblies
            (in files: NotInAssmbReport.htm and NotInAssmbReport.txt)
",
@"      --  Reference Pages NOT Appearing in the Table of Contents
            (in files: NotInTocReport.htm and NotInTocReport.txt)
"
};
            Cns.cmdLn = new CommandLine(1, 1, Cns.CmdLnHelpOption.OnError);
            Cns.cmdLn.DefineFlagArg("b", "the assembly build number", false, false, true, true, buildNumArgHandler);
            // Each handler runs when ParseArgs meets its flag. getDefaultConfigFile is called
            // before ParseArgs in the condition below, so a /c argument overwrites hGenCfgFile
            // during parsing; the default file must still exist, because a false result
            // short-circuits before parsing starts.
            Cns.cmdLn.DefineFlagArg("c", "the configuration file", false, false, true, true, configArgHandler);

            // If command-line args are okay, then read the configuration file.
            if (getDefaultConfigFile() && Cns.cmdLn.ParseArgs(ref args) && PrepareOutputFolders())
            {
                // By this point PrepareOutputFolders has already loaded the configuration into
                // Cns.config; LoadConfigurationInfo only reads its folder, file and string lists.
                Cns.Report(" Setting up...\r\n");
                if (LoadConfigurationInfo())
                {
                    // Must run before the doc-source listing, which adds entries into refPgs and
                    // needs the lists and comparer created here.
                    InitializeGlobals();

                    // Gather the list of documentation reference pages.
                    Cns.Report(" Making a list of the ref pages in the doc source trees...");
                    try
                    {
                        // iDocSourcePath and docSourcePathLen are shared with the recursive
                        // ListDocSourceContent: the index is stored on each new page entry, and
                        // the length is used to cut the root off each subfolder path so only the
                        // relative part is kept.
                        for (int iSrc = 0; iSrc < docSrcPaths.Count; iSrc++)
                        {
                            iDocSourcePath = iSrc;
                            docSourcePathLen = docSrcPaths.Values[iSrc].path.Length;
                            ListDocSourceContent(docSrcPaths.Values[iSrc].path);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An I/O failure anywhere in the recursion abandons the whole run through
                        // the help exit, not just the one source tree.
                        Cns.ReportException("  Doc-source listing failed", ex.Message);
                        goto ShowHelpExit;
                    }

                    // Get ref pages specified in doc .hxt table-of-contents file(s)...
                    Cns.Report("\r\n Checking ref pages in the table of contents...");
                    // The loop index i becomes the iTocFile value of every page found in that
                    // file; one .hxt file that fails to open or has the wrong root ends the run.
                    for (int i = 0; i < hxtFiles.Count; i++)
                    {
                        if (!LoadHxtFileList(i))
                        {
                            goto ShowHelpExit;
                        }
                    }

                    // Run Sandcastle tools to generate XML files...
                    Cns.Report("\r\n Processing the assemblies...");
                    // Per-assembly tool failures are skipped inside ProcessAssemblies, so the
                    // report stage still runs on whatever assemblies did get through.
                    if (ProcessAssemblies())
                    {
                        Cns.Report("\r\n Reporting Changes...");
                        if (GenerateReports())
                        {
                            // This is the only path that returns exit code 0.
                            Cns.Report("\r\n >>>>> hGen run succeeded! <<<<<\r\n" + Cns.doubleLine());
                            Cns.CloseCns();
                            return 0;
                        }
                    }
                }
            }

        // Every failure path lands here, including configuration and processing failures that have
        // nothing to do with argument syntax, so the usage text is shown and exit code 1 returned
        // in all of them.
        ShowHelpExit:
            Cns.ShowCmdLineHelp();
            Cns.CloseCns();
            return 1;
        }   // *** end of Main() ***

        /// <summary>
        /// Records the /b value in BuildNumber; an empty or missing value leaves it null so
        /// PrepareOutputFolders falls back to the configuration. It returns true in both cases, so
        /// this flag never stops parsing.
        /// </summary>
        private static bool buildNumArgHandler(CommandLineFlagArg argObj)
        {
            if (argObj.argContent != null && argObj.argContent.Length > 0)
            {
                // If we found a build number argument, then use it.
                BuildNumber = argObj.argContent;
            }
            return true;
        }   // *** end of buildNumArgHandler(CommandLineFlagArg) ***

        /// <summary>
        /// Resolves the /c value to a full path stored in hGenCfgFile. A bare file name is taken
        /// relative to the current working directory, not the executable's folder, and false is
        /// returned to the parser when the resolved file does not exist.
        /// </summary>
        private static bool configArgHandler(CommandLineArg argObj)
        {
            // GetDirectoryName gives an empty string for a name with no folder part, e.g.
            // "my.xml", which becomes "<cwd>\my.xml".
            if (Path.GetDirectoryName(argObj.argContent) == string.Empty)
            {
                // If just a file name is provided, use CWD as the folder path.
                hGenCfgFile = Directory.GetCurrentDirectory() + Cns.backslash + argObj.argContent;
            }
            else
            {
                // If the user supplied a path, then get its fullpath, to use throughout...
                hGenCfgFile = Path.GetFullPath(argObj.argContent);
            }

            if (!File.Exists(hGenCfgFile))
            {
                Cns.ReportError("Could not locate the specified configuration file:" + nxtLn + hGenCfgFile);
                return false;
            }
            return true;
        }   // *** end of configArgHandler(CommandLineArg) ***

        /// <summary>
        /// Sets hGenCfgFile to the configuration file beside the executable. hGenCfgName begins
        /// with a backslash, so appending it to Application.StartupPath gives "&lt;exe
        /// folder&gt;\hGenConfig.xml".
        /// </summary>
        private static bool getDefaultConfigFile()
        {
            // Gather the path to the (required) default configuration file, and verify that it exists...
            hGenCfgFile = Application.StartupPath + hGenCfgName;
            if (!File.Exists(hGenCfgFile))
            {
                Cns.ReportError("Could not find the default '" + hGenCfgName + "' file in hGen.exe's folder!");
                return false;
            }
            return true;
        }   // *** end of getDefaultConfigFile() ***

        /// <summary>
        /// Loads the configuration, settles the build number, writes it back into the BuildRoot
        /// folder entry so folders rooted on it resolve under that build, then derives and
        /// establishes the output tree. The /b value wins over the configured BuildRoot path; with
        /// neither, "[unknown]" is used.
        /// </summary>
        private static bool PrepareOutputFolders()
        {
            // Load doc-source configuration XML, and retrieve hGen output path...
            if (!Cns.LoadConfigFile(hGenCfgFile, false))
            {
                return false;    // *** EXIT POINT ***
            }

            // Prepare for this run's output...
            if (BuildNumber == null) 
            {
                // A build number can come from any of these sources (last assignment wins):
                if (Cns.config.folderList[hGenBuildRootId] != null)
                {
                    // If specified this gets first priority over the configuration <file>...
                    BuildNumber = Cns.config.folderList[hGenBuildRootId].path;
                }

                // Still null here means the configuration gave no BuildRoot path, so the output
                // folder becomes "hGen_Build_[unknown]\".
                if (BuildNumber == null)
                {
                    // OR, in the absence of either then the build number will be unknownStr...
                    BuildNumber = unknownStr;
                }
                else if (BuildNumber.EndsWith("\\"))
                {
                    // Trim any trailing '\'s...
                    BuildNumber = BuildNumber.Substring(0, BuildNumber.Length - 1);
                }
            }
            else
            {
                // A single trailing backslash is trimmed so the value can be re-added uniformly:
                // "58283\" becomes "58283", and the folder entry is then set back to "58283\".
                if (BuildNumber.EndsWith("\\"))
                {
                    // Trim any trailing '\'s...
                    BuildNumber = BuildNumber.Substring(0, BuildNumber.Length - 1);
                }

                // Update the config with the cmd-line build number...
                Cns.config.setFolderPathByName(hGenBuildRootId, BuildNumber + "\\");
            }
            Cns.Report(" Preparing the output folders... (for Build Number " + BuildNumber + ")\r\n");

            // Establish the hGen output folder...
            if (!LoadFolderElement(hGenOutputRootId, "hGen output root", out hGenOutputRoot, true))
            {
                return false;    // *** EXIT POINT ***
            }

            // Paths are joined by plain concatenation, so each piece is expected to end with a
            // separator. For example, root "C:\out\" and build "58283" give
            // "C:\out\hGen_Build_58283\", with "RefPages\" and "IntermediateXML\mRef_XML\",
            // "cDoc_XML\" and "xanx_XML\" beneath it.
            hGenOutputPath = hGenOutputRoot + hGenOutputBase + BuildNumber + "\\";
            rPgsOutputPath = hGenOutputPath + hGenRefPgName;
            mRefOutputPath = hGenOutputPath + iXmlOutputName + mRefOutputName;
            cDocOutputPath = hGenOutputPath + iXmlOutputName + cDocOutputName;
            xanxOutputPath = hGenOutputPath + iXmlOutputName + xanxOutputName;
            // The build folder is established first, ahead of the folders nested inside it, and
            // the short-circuit stops at the first folder that cannot be established.
            if (!Cns.EstablishFolder(hGenOutputPath, "hGen output for build " + BuildNumber, true, false) ||
                !Cns.EstablishFolder(rPgsOutputPath, "generated ref page skeletons", true, true) ||
                !Cns.EstablishFolder(mRefOutputPath, "mRefBuilder XML output", true, false) ||
                !Cns.EstablishFolder(cDocOutputPath, "cDoc XML output", true, false) ||
                !Cns.EstablishFolder(xanxOutputPath, "xanx XML output", true, false))
            {
                return false;    // *** EXIT POINT ***
            }
            return true;    // *** successful exit ***
        }   // *** end of PrepareOutputFolders() ***

        /// <summary>
        /// Fills the lookups that later passes index into: docSrcPaths from folders of type
        /// "docSources", hxtFiles and assemblies from file elements, and the ref-root URLs of each
        /// .hxt file from string elements. A missing folder or file fails at once, while a ref-root
        /// string naming an unknown .hxt id is only reported. Page entries store positions in these
        /// sorted lists, so the lists must not change after the listing passes begin.
        /// </summary>
        private static bool LoadConfigurationInfo()
        {
            docSrcPaths = new SortedList<string, docPath>(2);
            ConfigPath folder;
            for (int i = 0; i < Cns.config.folderList.Count; i++)
            {
                folder = Cns.config.folderList.Values[i];

                // Accumulate reference-page root folder info...
                if (folder.type == docSourcesType)
                {
                    if (folder.exists)
                    {
                        // A folder whose info equals "IgnoreNotFoundInAssemblies" is flagged so
                        // that ListSignaturesNotInAssemblies skips its pages when looking for
                        // documented items missing from the assemblies.
                        docSrcPaths.Add(folder.id, new docPath(folder.fullPath, folder.info == ignoreStr));
                    }
                    else
                    {
                        Cns.ReportError("Specified root reference page source folder does not exist:" + nxtLn + folder.fullPath);
                        return false;
                    }
                }
            }

            // At least one doc-source folder is required; without one there would be nothing to
            // compare against.
            if (docSrcPaths.Count < 1)
            {
                Cns.ReportError("No root reference page source folder was specified in the configuration file!");
                return false;    // *** EXIT POINT ***
            }

            // Load utility file names...
            if (!LoadFileElement(mRefBuilderExeId, "mRefBuilder.exe executable", out mRefBuilderExe) ||
                !LoadFileElement(mRefToCDocMLXslId, "ReflectionToCDocML.xsl transform", out mRefToCDocXsl) ||
                !LoadFileElement(cDocExeId, "cDoc.exe executable", out cDocExe) ||
                !LoadFileElement(xGenXslId, "xgen.xsl transform", out xGenXsl) ||
                !LoadFileElement(htmlXslId, "XML-to-HTML transform", out htmlXsl))
            {
                // All five tool files must exist; only the first missing one is reported.
                return false;    // *** EXIT POINT ***
            }


            // Load configured .hxt file info...
            hxtFiles = new SortedList<string, hxtToc>(2);
            ConfigPath file;
            // Each .hxt file is keyed by its configuration id; its position in hxtFiles becomes
            // iTocFile on pages, and its key is what the reports print.
            for (int i = 0; i < Cns.config.fileList.Count; i++)
            {
                file = Cns.config.fileList.Values[i];
                if (file.type == hxtFileType)
                {
                    if (file.exists)
                    {
                        hxtToc toc = new hxtToc();
                        toc.file = file.fullPath;
                        hxtFiles.Add(file.id, toc);
                    }
                    else
                    {
                        Cns.ReportError("Specified .hxt file does not exist:" + nxtLn + file.fullPath);
                        return false;    // *** EXIT POINT ***
                    }
                }
            }
            
            // Load configured assembly-file info...
            assemblies = new SortedList<string, assembly>(32);
            // Starts at MinValue and keeps the latest UTC last-modified time among the assemblies.
            // It is converted to local time after the loop and printed in every report header.
            assemblyDate = DateTime.MinValue;
            for (int i = 0; i < Cns.config.fileList.Count; i++)
            {
                file = Cns.config.fileList.Values[i];
                if (file.type == assemblyType)
                {
                    if (file.exists)
                    {
                        if (file.lastModUtc > assemblyDate)
                        {
                            assemblyDate = file.lastModUtc;
                        }
                        // An info value of "mRef" routes this assembly through mRefBuilder in
                        // ProcessAssemblies; the assembly's position in this sorted list is what
                        // refPg.iAssembly records.
                        assemblies.Add(file.id, new assembly(file.fullPath, file.info == "mRef"));
                    }
                    else
                    {
                        Cns.ReportError("Specified assembly file does not exist:" + nxtLn + file.fullPath);
                        return false;    // *** EXIT POINT ***
                    }
                }
            }
            assemblyDate = assemblyDate.ToLocalTime();

            // Load reference-page root HTML-file settings from 'string' elements in the config...
            for (int i = 0; i < Cns.config.stringList.Count; i++)
            {
                ConfigString str = Cns.config.stringList.Values[i];
                if (str.type == refRootType)
                {
                    // The info of a refRoot string must equal the id of an .hxt file; its value is
                    // the Url of a TOC node whose subtree lists reference pages.
                    int iHxt = hxtFiles.IndexOfKey(str.info);
                    if (iHxt < 0)
                    {
                        Cns.ReportProblem("Specified .hxt file ID does not exist: " + str.info);
                    }
                    else
                    {
                        hxtToc toc = hxtFiles.Values[iHxt];
                        // refNodes is created only when the first refRoot string for this .hxt
                        // file appears, so an .hxt file with no such strings keeps a null list.
                        if (toc.refNodes == null)
                        {
                            toc.refNodes = new List<string>(2);
                        }
                        toc.refNodes.Add(str.value);
                    }
                }
            }
            return true;    // *** successful exit ***
        }   // *** end of LoadConfigurationInfo() ***

        /// <summary>
        /// Looks up a folder entry by id and returns its full path through path, creating the
        /// folder when create is true. path is already set when the folder is missing, even though
        /// false is returned.
        /// </summary>
        private static bool LoadFolderElement(string id, string description, out string path, bool create)
        {
            path = null;
            ConfigPath folder = Cns.config.getFolderByName(id);
            if (folder == null)
            {
                Cns.ReportError(errStr_NoFolderId + id + errStr_EndNoFound);
                return false;
            }
            path = folder.fullPath;
            if (!folder.exists)
            {
                if (create)
                {
                    // Create the folder...
                    try
                    {
                        Directory.CreateDirectory(folder.fullPath);
                    }
                    catch (Exception ex)
                    {
                        Cns.ReportException("Could not create the " + description + " folder:" + nxtLn + folder.fullPath, ex.Message);
                        return false;
                    }
                }
                else
                {
                    // If not creating, then report error...
                    Cns.ReportError(errStr_The + description + " folder" + errStr_DoesNotExist + folder.fullPath);
                    return false;
                }
            }
            return true;
        }   // *** end of LoadFolderElement(string, string, out string) ***

        /// <summary>
        /// Same lookup as LoadFolderElement for file entries, with no creation: a missing file is
        /// always an error.
        /// </summary>
        private static bool LoadFileElement(string id, string description, out string path)
        {
            path = null;
            ConfigPath file = Cns.config.getFileByName(id);
            if (file == null)
            {
                Cns.ReportError(errStr_NoFileId + id + errStr_EndNoFound);
                return false;
            }
            path = file.fullPath;
            if (!file.exists)
            {
                Cns.ReportError(errStr_The + description + " file" + errStr_DoesNotExist + nxtLn + file.fullPath);
                return false;
            }
            return true;
        }   // *** end of LoadFileElement(string, string, out string) ***

        /// <summary>
        /// Builds the shared reader and writer settings and the empty catalogs and result lists. It
        /// must run before any listing pass because ListDocSourceContent, ProcessTocNode and
        /// processXanxFile all add into refPgs.
        /// </summary>
        private static void InitializeGlobals()
        {
            // Initialize the XML reader settings...
            xmlReadSets = new XmlReaderSettings();
            xmlReadSets.ConformanceLevel = ConformanceLevel.Auto;
            xmlReadSets.IgnoreComments = true;
            xmlReadSets.IgnoreProcessingInstructions = true;
            xmlReadSets.IgnoreWhitespace = true;
            // DTDs are allowed so .hxt files with a DOCTYPE still parse, while the null resolver
            // keeps external DTDs and entities from being fetched.
            xmlReadSets.ProhibitDtd = false;
            xmlReadSets.XmlResolver = null;
            xmlReadSets.ValidationType = ValidationType.None;

            // Initialize the XML writer settings...
            xmlWriteSets = new XmlWriterSettings();
            // These writer settings are shared by both XSLT passes and the skeleton writer:
            // one-space indentation and UTF-8.
            xmlWriteSets.Indent = true;
            xmlWriteSets.IndentChars = " ";
            xmlWriteSets.Encoding = Encoding.UTF8;

            // Load the map of NameSpaces...
            nameSpaces = new List<string>(32);
            // Index 0 is reserved for the unknown namespace, and GetNamespaceIndex returns 0 for a
            // null name, so real namespaces start at 1.
            nameSpaces.Add(unknownNmSpcStr);
            namespcIndex = new SortedList<string, int>(32);

            // Define the Syntax-Changes & New ref-page lists...
            refPgs = new SortedList<string, refPg>(2048, cmpI);
            changed = new nmSpcItems(512);
            added = new nmSpcItems(512);
            notInToc = new nmSpcItems(512);
        }   // ***end of InitializeGlobals() ***

        /// <summary>
        /// Recursively catalogs every *.xml file under a doc-source folder by its name without
        /// extension. The first file seen under a name wins; any later one goes into dupPgs with
        /// both locations. Entries record the current source-root index and the subfolder relative
        /// to that root.
        /// </summary>
        private static void ListDocSourceContent(string folder)
        {
            refPg refRef;
            // For example, with root "D:\docs\" (length 8), folder "D:\docs\System\" gives
            // subFolder "System\", and the root itself gives an empty string.
            string subFolder = folder.Length > docSourcePathLen ? folder.Substring(docSourcePathLen) : Cns.emptyStr;
            foreach (string fPath in Directory.GetFiles(folder, xmlFileFilter))
            {
                string fBase = Path.GetFileNameWithoutExtension(fPath);
                // At this stage refPgs holds only doc-source entries, since the TOC and assembly
                // passes run later, so a hit means a same-named file in another folder or source
                // root.
                if (refPgs.TryGetValue(fBase, out refRef))
                {
                    // If reference entry is already there, then it's a duplicate...
                    dupRefPg dup = new dupRefPg();
                    dup.fBase = fBase;
                    // The first location is rebuilt from the stored root index and relative
                    // subfolder, because the entry does not keep its full folder path.
                    dup.locA = docSrcPaths.Values[refRef.iDocSrcRoot].path + refRef.docSrcSubPath;
                    dup.locB = folder;
                    if (dupPgs == null)
                    {
                        dupPgs = new List<dupRefPg>(4);
                    }
                    dupPgs.Add(dup);
                }
                else
                {
                    // If nothing is there, then create new entry...
                    refRef = new refPg();
                    refRef.fBase = fBase;
                    refRef.iDocSrcRoot = iDocSourcePath;
                    refRef.docSrcSubPath = subFolder;
                    refPgs.Add(fBase, refRef);
                }
            }
            foreach (string subFolderPath in Directory.GetDirectories(folder))
            {
                // A backslash is appended so the subfolder part cut by docSourcePathLen ends with
                // a separator and can be joined directly to a file base name later.
                ListDocSourceContent((subFolderPath + Cns.backslash));
            }
        }   // *** end of ListDocSourceContent(string) ***

        /// <summary>
        /// Opens one .hxt file on the shared globalXr and, if its document element is HelpTOC,
        /// looks up each configured ref-root Url and hands that node's subtree to ProcessTocNode.
        /// All the searches share globalXr, which only moves forward. A wrong root returns false,
        /// which ends the run in Main.
        /// </summary>
        private static bool LoadHxtFileList(int iHxtFile)
        {
            hxtToc toc = hxtFiles.Values[iHxtFile];
            if (!StartGlobalXmlReader(toc.file, ".hxt TOC"))
            {
                return false;    // *** EXIT POINT ***
            }

            // StartGlobalXmlReader has already moved to content, so LocalName here is that of the
            // document element.
            if (globalXr.LocalName != tocRootName)
            {
                Cns.ReportProblem("Failed to find the document rootId in file:" + nxtLn + toc.file);
            }
            else
            {
                for (int i = 0; i < toc.refNodes.Count; i++)
                {
                    XmlReader sub = globalXr.ReadSubtree();
                    // On success FindStartingTocNode leaves sub on the matching HelpTOCNode, so
                    // sub.ReadSubtree confines ProcessTocNode to that node and its descendants.
                    if (FindStartingTocNode(sub, toc.refNodes[i], toc.file))
                    {
                        ProcessTocNode(sub.ReadSubtree(), iHxtFile);
                    }
                }
                StopGlobalXmlReader();
                return true;    // *** successful exit ***
            }
            StopGlobalXmlReader();
            return false;    // *** EXIT POINT ***
        }   // *** end of LoadHxtFileList(int) ***

        /// <summary>
        /// Reads forward to each HelpTOCNode and stops on the first whose Url matches the wanted
        /// file name, ignoring case, so "MyRef.htm" matches "myref.htm". With no match it reports a
        /// problem and returns false, and the caller just skips that ref root.
        /// </summary>
        private static bool FindStartingTocNode(XmlReader xr, string nodeHtmFile, string hxtFile)
        {
            string urlAttr;
            while (xr.ReadToFollowing(tocNodeName))
            {
                urlAttr = xr.GetAttribute(tocUrlAttr);
                if (urlAttr != null && string.Compare(nodeHtmFile, urlAttr, true) == 0)
                {
                    return true;    // *** EXIT POINT ***
                }
            }
            Cns.ReportProblem("Could not find the specified starting node (" + nodeHtmFile + ") in:" + nxtLn + hxtFile);
            return false;    // *** EXIT POINT ***
        }   // *** end of FindStartingTocNode(XmlReader, string) ***

        /// <summary>
        /// Marks the page named by the current TOC node, then recurses into its child nodes. A page
        /// already in the catalog gets iTocFile set; otherwise a new entry carrying only the base
        /// name and iTocFile is added. The first Read moves the fresh subtree reader onto its root
        /// element.
        /// </summary>
        private static void ProcessTocNode(XmlReader nodeReader, int iHxtFile)
        {
            string nodeFile;
            string fBase;
            refPg refRef;

            nodeReader.Read();
            nodeFile = nodeReader.GetAttribute(tocUrlAttr);
            if (nodeFile != null)
            {
                // Only a lowercase ".htm" ending is stripped, so "Foo.htm" becomes "Foo" to match
                // doc-source base names; any other name is kept as given.
                if (nodeFile.EndsWith(".htm"))
                {
                    fBase = nodeFile.Substring(0, nodeFile.Length - 4);
                }
                else
                {
                    fBase = nodeFile;
                }

                // A page reached from several .hxt files keeps the index of the last one
                // processed.
                if (refPgs.TryGetValue(fBase, out refRef))
                {
                    refRef.iTocFile = iHxtFile;
                }
                else
                {
                    refRef = new refPg();
                    refRef.fBase = fBase;
                    refRef.iTocFile  = iHxtFile;
                    refPgs.Add(fBase, refRef);
                }
            }

            // Proceed from the current node for empty element or if no child nodes...
            if (nodeReader.IsEmptyElement || !nodeReader.ReadToDescendant(tocNodeName))
            {
                return;    // *** EXIT POINT ***
            }

            // Process nodes recursively...
            do
            {
                // ReadToDescendant has placed the reader on the first child HelpTOCNode; each
                // recursive call handles one child with its whole subtree, and ReadToNextSibling
                // moves on to the next child at the same depth.
                ProcessTocNode(nodeReader.ReadSubtree(), iHxtFile);
            } while (nodeReader.ReadToNextSibling(tocNodeName));
            
        }   // *** end of ProcessTocNode(XmlReader) ***

        /// <summary>
        /// Compiles both transforms once, then for each assembly runs mRefBuilder (then its
        /// transform into cDoc XML) or cDoc, transforms the cDoc XML into xanx XML, and compares
        /// the result. Every stage reuses one file name across the intermediate folders. A failed
        /// tool run skips that assembly and the loop goes on. It returns true after the loop, so
        /// only an exception while loading the transforms keeps it from returning.
        /// </summary>
        private static bool ProcessAssemblies()
        {
            // Compile the xgen XSLTs...
            XsltSettings xslSet = new XsltSettings(true, true);
            XmlUrlResolver xslResolv = new XmlUrlResolver();
            xslResolv.Credentials = System.Net.CredentialCache.DefaultCredentials;
            mRefXform = new XslCompiledTransform();
            mRefXform.Load(mRefToCDocXsl, xslSet, xslResolv);
            xGenXform = new XslCompiledTransform();
            xGenXform.Load(xGenXsl, xslSet, xslResolv);

            for (int iAsm = 0; iAsm < assemblies.Count; iAsm++)
            {
                // iAssembly is the shared value processXanxFile stamps on each page entry it
                // touches for this assembly.
                iAssembly = iAsm;
                assembly asmb = assemblies.Values[iAsm];
                string mOrC = asmb.useMRef ? "   Using mRef on:  " : "   Using cDoc on:  ";
                Cns.Report(mOrC + Path.GetFileName(asmb.path));
                // "C:\bin\Foo.Bar.dll" gives "Foo.Bar.xml", which names the file in mRef_XML\,
                // cDoc_XML\ and xanx_XML\ alike.
                string outName = Path.GetFileNameWithoutExtension(asmb.path) + xmlExtension;
                if (asmb.useMRef)
                {
                    // This one uses mRefBuilder instead of CDoc, not quite as accurate but works
                    //   on more assemblies than CDoc so we can use that to check that cDoc ran OK...
                    string args = "/out:\"" + mRefOutputPath + outName +"\" /internal- \"" + asmb.path + "\"";
                    // The tool runs with the assembly's own folder as its working directory and
                    // writes to the mRef_XML folder under the shared name.
                    if (!Cns.runProcess(mRefBuilderExe, args, Path.GetDirectoryName(asmb.path), null, null, 100, false))
                    {
                        continue;
                    }

                    // The chain reads mRef_XML\X.xml, writes cDoc_XML\X.xml, then xanx_XML\X.xml;
                    // each later stage runs only when the previous one returned true.
                    if (Transform_mRefML_to_cDocML(outName))
                    {
                        if (Transform_cDocML_to_Xanx(outName))
                        {
                            processXanxFile(xanxOutputPath + outName);
                        }
                    }
                }
                else
                {
                    // Run cDoc, check it's output XML, run & check xGen...
                    string args = "\"" + asmb.path + "\" /Out:\"" + cDocOutputPath + outName + "\"";
                    if (!Cns.runProcess(cDocExe, args, Path.GetDirectoryName(asmb.path), null, null, 100, false))
                    {
                        continue;
                    }

                    if (Transform_cDocML_to_Xanx(outName))
                    {
                        processXanxFile(xanxOutputPath + outName);
                    }
                }
            }
            return true;
        }   // *** end of ProcessAssemblies() ***

        /// <summary>
        /// Applies the compiled mRef transform to the mRefBuilder output and writes the result
        /// under the same name in the cDoc folder. Any exception is reported as a problem and gives
        /// false.
        /// </summary>
        private static bool Transform_mRefML_to_cDocML(string fName)
        {
            try
            {
                XmlWriter xwRslt = XmlWriter.Create(cDocOutputPath + fName, xmlWriteSets);
                mRefXform.Transform(mRefOutputPath + fName, xwRslt);
                xwRslt.Flush();
                xwRslt.Close();
            }
            catch (Exception ex)
            {
                Cns.ReportProblemException("The ReflectionToCDocML.xsl transform failed on mRef XML file:" + nxtLn + fName, ex.Message);
                return false;    // *** EXIT POINT ***
            }
            return true;    // *** successful exit ***
        }   // *** end of Transform_mRefML_to_cDocML(string) ***

        /// <summary>
        /// Applies the compiled xGen transform to the cDoc XML and writes xanx XML under the same
        /// name in the xanx folder; both assembly paths end here.
        /// </summary>
        private static bool Transform_cDocML_to_Xanx(string fName)
        {
            try
            {
                XmlWriter xwRslt = XmlWriter.Create(xanxOutputPath + fName, xmlWriteSets);
                xGenXform.Transform(cDocOutputPath + fName, xwRslt);
                xwRslt.Flush();
                xwRslt.Close();
            }
            catch (Exception ex)
            {
                Cns.ReportProblemException("The xgen.xsl transform failed on cDoc XML file:" + nxtLn + fName, ex.Message);
                return false;    // *** EXIT POINT ***
            }
            return true;    // *** successful exit ***
        }   // *** end of Transform_cDocML_to_Xanx(string) ***

        /// <summary>
        /// Walks every /xanxs/xanx node, derives its page base name, and classifies it against
        /// refPgs. A documented page whose syntax differs goes to changed; an unchanged documented
        /// page missing from the TOC goes to notInToc; an unknown non-private node with syntax
        /// becomes a new entry in added. Changed, new, undocumented-but-known and syntax-less nodes
        /// get a skeleton file written. Any exception stops the rest of the file.
        /// </summary>
        private static bool processXanxFile(string fSpec)
        {
            XmlDocument xDoc = GetXmlDocument(fSpec);
            if (xDoc == null)
            {
                return false;    // *** EXIT POINT ***
            }

            XmlNodeList xNodes = xDoc.SelectNodes(refPgEltXPath);
            // An empty file returns false, but ProcessAssemblies does not check the result, so
            // processing continues with the next assembly.
            if (xNodes.Count < 1)
            {
                Cns.Report("  WARNING: No <xanx> nodes found in " + fSpec);
                return false;    // *** EXIT POINT ***
            }

            for (int i = 0; i < xNodes.Count; i++)
            {
                XmlNode xNode = xNodes[i];
                bool isNew = false;
                int iNamespace;
                string fBase;
                string subDir;
                string itemName;
                try
                {
                    if (GetNodeStrings(xNode, out fBase, out subDir, out itemName, out iNamespace))
                    {
                        // The first descendant syntax element; its presence decides whether a node
                        // can be reported as changed or new.
                        XmlNode code = xNode.SelectSingleNode("descendant::syntax");
                        refPg refRef;
                        // An existing entry may come from the doc sources, the TOC pass, or an
                        // earlier xanx node from this or another assembly.
                        if (refPgs.TryGetValue(fBase, out refRef))
                        {
                            // If reference entry already exists, then it's a possible change...
                            if (code == null)
                            {
                                // Don't report items without syntax...
                                continue;    // *** LOOP POINT ***
                            }

                            // Stamping iAssembly also marks the page as found in the assemblies,
                            // which keeps it out of the not-in-assemblies report.
                            refRef.iAssembly = iAssembly;
                            refRef.iNamespace = iNamespace;
                            refRef.item = itemName;
                            // Only pages with a doc-source file are compared; an entry known only
                            // from the TOC or an earlier assembly goes to the else branch and gets
                            // a skeleton instead.
                            if (refRef.iDocSrcRoot >= 0)
                            {
                                // A true result from PageDiffers for this base name, entry and
                                // syntax node flags the page as changed, files it under changed,
                                // and also has a fresh skeleton written.
                                if (xmlCompare.PageDiffers(fBase, refRef, code))
                                {
                                    refRef.isChanged = true;
                                    changed.AddRefPg(refRef);
                                    isNew = true;
                                }
                                else if (refRef.iTocFile < 0)
                                {
                                    // Only unchanged pages reach this list, so a changed page
                                    // missing from the TOC is reported in the changes report
                                    // alone.
                                    notInToc.AddRefPg(refRef);
                                }
                            }
                            else
                            {
                                isNew = true;
                            }
                        }
                        else if (code != null)
                        {
                            // Don't report private items...
                            if (Cns.getXmlAttribute(code.FirstChild, "private") != null)
                            {
                                continue;    // *** LOOP POINT ***
                            }

                            // If nothing is there, then create new entry...
                            refRef = new refPg();
                            refRef.fBase = fBase;
                            refRef.isNew = true;
                            refRef.iAssembly = iAssembly;
                            refRef.iNamespace = iNamespace;
                            refRef.item = itemName;

                            // Save the forecast name (or type) we'll need later to generate the official filename...
                            refRef.name = Cns.getXmlAttribute(xNode, "id");

                            // Later nodes with the same base name find this entry and take the
                            // existing-entry branch.
                            refPgs.Add(fBase, refRef);
                            added.AddRefPg(refRef);
                            isNew = true;
                        }
                        else
                        {
                            // A node with neither syntax nor a catalog entry still gets a
                            // skeleton, but joins no report list.
                            isNew = true;
                        }
                        // A skeleton that cannot be written stops processing of the remaining
                        // nodes in this file.
                        if (isNew)
                        {
                            // Write out a reference-page skeleton for what's changed, or is missing...
                            if (!WriteNodeAsFile(rPgsOutputPath + subDir, fBase, htmlXsl, xNode))
                            {
                                return false;    // *** EXIT POINT ***
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Cns.ReportProblemException("Could not process xanx XML node '" + Cns.getXmlAttribute(xNodes[i], "id") + "'", ex.Message);
                    return false;    // *** EXIT POINT ***
                }
            }   // *** end of loop through nodes in the XML document ***
            return true;
        }   // *** end of processXanxFile(string) ***

        /// <summary>
        /// Derives a page's output subfolder, base file name, item name and namespace index from a
        /// xanx node's attributes. The path is built as last namespace segment, optional
        /// "classes\&lt;class&gt;\", then the file attribute; unsafe characters become underscores,
        /// the folder part is split off, overload arguments become a hash, and the
        /// underscore-separated name is rebuilt with its last segment first. Example: namespace
        /// "System.Foo", class "Bar", file "M_Bar.Run" gives subDir "Foo\classes\Bar\" and fBase
        /// "Run_Bar_M". It returns false only for names of more than 30 parts, which skips the
        /// node.
        /// </summary>
        private static bool GetNodeStrings(XmlNode xNode, out string fBase, out string subDir, out string itemName, out int iNamespace)
        {
            fBase = null;
            subDir = null;
            // These defaults are what callers see when a name cannot be derived.
            itemName = noneStr;
            iNamespace = 0;
            StringBuilder sb = new StringBuilder();

            // The namespace builds the first subfolder and gets counted in the overall syntax for this item...
            string nmSpc = Cns.getXmlAttribute(xNode, namespaceName);
            // Only the last namespace segment names the folder ("System.Foo" gives "Foo\"), while
            // the full name gets the index.
            int msbIndx = nmSpc.LastIndexOf('.');
            sb.Append((msbIndx < 0 ? nmSpc : nmSpc.Substring(msbIndx + 1)));
            sb.Append(Cns.backslash);
            iNamespace = GetNamespaceIndex(nmSpc);

            // The 'id' is the first string that goes into composing the filename...
            string idStr = Cns.getXmlAttribute(xNode, "id");
            if (idStr == null)
            {
                Cns.ReportError("No 'id' attribute for a <xanx> node!");
                itemName = noneStr;
            }
            else
            {
                // GetItemNameFromId picks the type-level name out of the id relative to this
                // namespace.
                itemName = GetItemNameFromId(idStr, nmSpc);
            }

            // If the node represents a member of a class, then the namespace class folder builds the second subfolder...
            string classStr = Cns.getXmlAttribute(xNode, "class");
            if (classStr != null)
            {
                sb.Append("classes\\");
                sb.Append(classStr);
                sb.Append(Cns.backslash);
            }

            // If a .htm filename is already given, use it (skip any intervening node with no code),
            //   else use created a synthetic last-subfolder/filename combination...
            string htmFile = Cns.getXmlAttribute(xNode, "file");
            if (htmFile != null)
            {
                sb.Append(htmFile);
            }
            // ':', '.', ',', '<' and '>' become '_', '/' becomes a folder separator and '#' is
            // dropped, so "List<T>" gives "List_T_". The two later replacements collapse runs of
            // underscores, e.g. "a___b" to "a_b".
            sb.Replace(':', '_');
            sb.Replace('.', '_');
            sb.Replace(',', '_');
            sb.Replace('<', '_');
            sb.Replace('>', '_');
            sb.Replace('/', '\\');
            sb.Replace("#", "");
            sb.Replace("___", "_");
            sb.Replace("__", "_");
            // Trimming removes leading and trailing spaces, underscores and tabs. With no file
            // attribute the folder part below takes the whole string and the base name comes out
            // empty.
            htmFile = sb.ToString().Trim(trimList);
            // iLast is one past the last backslash and 0 when there is none; everything before it
            // becomes subDir and is removed from sb.
            int iLast = htmFile.LastIndexOf('\\') + 1;
            if (iLast > 0)
            {
                // If a trailing subfolder was found, move it to subDir and remove it...
                subDir = htmFile.Substring(0, iLast);
                sb.Remove(0, iLast);
            }
            else
            {
                subDir = Cns.emptyStr;
            }
            // Only an overload attribute exactly equal to "true" adds the argument hash; the
            // parentheses themselves are removed either way.
            string argHash = GetArgsHash(ref sb, (Cns.getXmlAttribute(xNode, "overload") == "true"));
            string leadStr = Cns.emptyStr;
            htmFile = sb.ToString().Trim(trimList);
            // iTrim is the first underscore; a name without one is used whole as mainStr.
            int iTrim = htmFile.IndexOf('_', 0);
            string mainStr;
            if (iTrim < 0)
            {
                mainStr = htmFile;
            }
            else
            {
                // Go through string looking for a maximum of 30 29... 
                //   +'s for a 16-char base + possible 8-char ArgsHash + '_' below (deleting dup '_'s)...
                short[] iCursors = new short[32];
                iCursors[0] = -1;
                int strt = 0;
                int cur = 1;
                for (; cur < 30; cur++)
                {
                    iCursors[cur] = (short)iTrim;
                    strt = iTrim + 1;
                    iTrim = htmFile.IndexOf('_', strt);
                    if (iTrim < 0)
                    {
                        break;
                    }
                }
                if (cur == 30)
                {
                    Cns.ReportProblem("A name had more than 30 parts: '" + htmFile + "'!");
                    return false;    // *** EXIT POINT ***
                }

                // Remove any lead string and save it if it exists...
                if (htmFile.Length > strt)
                {
                    // leadStr is the text after the last underscore; it becomes the first part of
                    // the base name.
                    leadStr = htmFile.Substring(strt);
                }

                // Compose the main string into a new SB, pruning out dup or trailing '_'s...
                sb = new StringBuilder();
                // The earlier segments are appended from last to first, each prefixed by '_': for
                // "M_Bar_Run" this yields "_Bar_M" after the lead "Run".
                for (; cur > 0; cur--)
                {
                    strt = iCursors[cur - 1] + 1;
                    sb.Append("_");
                    sb.Append(htmFile.Substring(strt, iCursors[cur] - strt));
                }
                mainStr = sb.ToString();
            }

            // Compose the base filename... 
            fBase = (leadStr + argHash + mainStr).Trim(trimList);
            return true;
        }   // *** end of GetNodeStrings(XmlNode, out string, out string, out string, out int) ***

        /// <summary>
        /// Returns the type-level name from a member id. The "X:" prefix is dropped; when the
        /// namespace occurs in the id, the segment right after it is returned ("T:System.Foo.Bar"
        /// or "M:System.Foo.Bar.Run(...)" with namespace "System.Foo" both give "Bar"), or the
        /// namespace's last segment when nothing follows it. Otherwise the segment before the id's
        /// last dot is used: "Other.Type.Member" gives "Type".
        /// </summary>
        private static string GetItemNameFromId(string idStr, string nsStr)
        {
            // Strip the prefix...
            int nmSpIdx = idStr.IndexOf(":") + 1;
            if (nmSpIdx > 0)
            {
                idStr = idStr.Substring(nmSpIdx);
            }

            nmSpIdx = idStr.IndexOf(nsStr);
            if (nmSpIdx >= 0)
            {
                // Position past the leading namespace name, then pull out the name up to the next '.'...
                nmSpIdx += nsStr.Length + 1;
                if (nmSpIdx < idStr.Length)
                {
                    int endIdx = idStr.IndexOf('.', nmSpIdx);
                    // No dot after the name means the name runs to the end of the id.
                    if (endIdx <= nmSpIdx)
                    {
                        return idStr.Substring(nmSpIdx);
                    }
                    return idStr.Substring(nmSpIdx, endIdx - nmSpIdx);
                }
                // Reached when the id ends at the namespace itself, as in "N:System.Foo", which
                // gives "Foo".
                nmSpIdx = nsStr.LastIndexOf('.') + 1; ;
                if (nmSpIdx > 0)
                {
                    return nsStr.Substring(nmSpIdx);
                }
                return noneStr;
            }

            // Find the last '.' in the id...
            nmSpIdx = idStr.LastIndexOf('.');
            // No dot, or a dot only at index 0, leaves no segment to take.
            if (nmSpIdx < 1)
            {
                return noneStr;    // *** EXIT POINT ***
            }

            // Start at the character before that, go back past anything but a non '.'...
            int strtIdx = nmSpIdx - 1;
            // Scans back from the character before the last dot to the previous dot, or to index 0
            // when there is none.
            for (; strtIdx > 0 && idStr[strtIdx] != '.'; strtIdx--)
            {
                // Intentionally blank
            }

            // Steps past the dot found; when the scan ended at index 0 on a non-dot, the segment
            // starts there.
            if (idStr[strtIdx] == '.')
            {
                strtIdx++;
            }
            return idStr.Substring(strtIdx, nmSpIdx - strtIdx);
        }   // *** end of GetItemNameFromId(string, string) ***

        /// <summary>
        /// Returns the second underscore-separated segment of a base name: "Run_Bar_M" gives "Bar".
        /// A name with no underscore or an empty second segment gives "[none]". Used for documented
        /// pages that have no xanx id to work from.
        /// </summary>
        private static string GetItemNameFromFBase(string fBase)
        {
            // Start at the next character after the first '_'...
            int strtIdx = fBase.IndexOf('_') + 1;
            if (strtIdx < 1)
            {
                return noneStr;
            }

            // Advance to next '_' character or end...
            int nmSpIdx = fBase.IndexOf('_', strtIdx);
            if (nmSpIdx < 0)
            {
                nmSpIdx = fBase.Length;
            }
            if (nmSpIdx > strtIdx)
            {
                return fBase.Substring(strtIdx, nmSpIdx - strtIdx);
            }
            return noneStr;
        }   // *** end of GetItemNameFromFBase(string) ***

        /// <summary>
        /// Interns a namespace name: nameSpaces holds names by index and namespcIndex maps each
        /// name back, and both grow together. The first new namespace seen gets 1, since 0 is the
        /// unknown entry.
        /// </summary>
        private static int GetNamespaceIndex(string nsName)
        {
            // If no string provided, return index 0 [Unknown Namespace]...
            if (nsName == null)
            {
                return 0;
            }

            // If not already there, add it to each list...
            int nmSpcIndex;
            if (!namespcIndex.TryGetValue(nsName, out nmSpcIndex))
            {
                nmSpcIndex = nameSpaces.Count;
                nameSpaces.Add(nsName);
                namespcIndex.Add(nsName, nmSpcIndex);
            }
            return nmSpcIndex;
        }   // *** end of GetNamespaceIndex(string) ***

        /// <summary>
        /// Removes the parenthesised argument list from the name in sb and, for overloads, returns
        /// "_" plus eight uppercase hex digits of the string hash of the text after '(' through the
        /// last ')'. Non-overloads and names without '(' return an empty string.
        /// </summary>
        private static string GetArgsHash(ref StringBuilder sb, bool overload)
        {
            // Setup to excise the parameters out of a method name, to hash into an eight-char hex tag string...
            string hashStr = Cns.emptyStr;
            string midStr = sb.ToString();
            int iOpenP = midStr.IndexOf('(');
            if (iOpenP > -1)
            {
                // Get index to close parentheses...
                int iCloseP = midStr.LastIndexOf(')');
                if (overload)
                {
                    // If this method is overloaded, establish a diffentiating hash string from its args...
                    midStr = midStr.Substring(iOpenP + 1, iCloseP - iOpenP);
                    // X8 prints the hash's full 32 bits, so negative hash values also give eight
                    // digits.
                    hashStr = string.Format("_{0:X8}", midStr.GetHashCode());
                }

                // Remove the parens and whatever is inside them...
                sb.Remove(iOpenP, iCloseP - iOpenP + 1);
            }
            return hashStr;
        }   // *** end of GetArgsHash(ref StringBuilder, bool) ***

        /// <summary>
        /// Writes one xanx node as a skeleton file "&lt;path&gt;&lt;fBase&gt;.xml", creating the
        /// folder when needed. It first strips the id, namespace, file and class attributes from
        /// the node itself, so the loaded document is changed too. The xml-stylesheet instruction
        /// lets an XSLT-aware viewer render the file through htmlXsl.
        /// </summary>
        private static bool WriteNodeAsFile(string path, string fBase, string xsltFile, XmlNode xNode)
        {
            XmlWriter xw = null;
            string fPath = path + fBase + xmlExtension;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // These removals must come after processXanxFile and GetNodeStrings have read the
                // attributes.
                xNode.Attributes.Remove(xNode.Attributes["id"]);
                xNode.Attributes.Remove(xNode.Attributes[namespaceName]);
                xNode.Attributes.Remove(xNode.Attributes["file"]);
                xNode.Attributes.Remove(xNode.Attributes["class"]);

                xw = XmlWriter.Create(fPath, xmlWriteSets);
                xw.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='" + xsltFile + "'");
                xw.WriteNode(xNode.CreateNavigator(), false);
                xw.Flush();
                xw.Close();
            }
            catch (Exception ex)
            {
                Cns.ReportException("Could not write XML file:" + nxtLn + fPath, ex.Message);
                if (xw != null)
                {
                    xw.Close();
                }
                return false;
            }
            return true;
        }   // *** end of WriteNodeAsFile(string, string, XmlNode) ***

        /// <summary>
        /// Collects documented pages never stamped by an assembly (iAssembly negative) into
        /// notInAssmb, skipping roots flagged IgnoreNotFoundInAssemblies and pages whose text has
        /// no "&lt;syntax". The namespace is read from the raw file text rather than a parsed
        /// document, and the item name from the base name. fPath holds the current file for the
        /// error message.
        /// </summary>
        private static bool ListSignaturesNotInAssemblies()
        {
            string fPath = "[initialization]";
            try
            {
                for (int i = 0; i < refPgs.Count; i++)
                {
                    refPg refRef = refPgs.Values[i];
                    // If reference entry is already documented, but wasn't found in assemblies...
                    if (refRef.iDocSrcRoot >= 0 && refRef.iAssembly < 0)
                    {
                        // Ignore items for assemblies not being processed...
                        docPath dp = docSrcPaths.Values[refRef.iDocSrcRoot];
                        if (dp.ignoreNotFound)
                        {
                            continue;    // *** LOOP POINT ***
                        }

                        // Load the file to find the namespace...
                        fPath = dp.path + refRef.docSrcSubPath + refRef.fBase + xmlExtension;
                        using (StreamReader sr = new StreamReader(fPath))
                        {
                            string fStr = sr.ReadToEnd();
                            int iSynt = fStr.IndexOf("<syntax");
                            if (iSynt < 0)
                            {
                                // If no syntax was found, skip this page...
                                continue;    // *** LOOP POINT ***
                            }
                            string nmSpc;
                            // Adding 7, the length of "<syntax", starts the attribute search after
                            // the tag name; with no quoted namespace value the index stays 0, the
                            // unknown namespace.
                            int iNamespace = GetXmlAttributeText(fStr, namespaceName, iSynt + 7, out nmSpc) ? GetNamespaceIndex(nmSpc) : 0;
                            refRef.iNamespace = iNamespace;
                            refRef.item = GetItemNameFromFBase(refRef.fBase);
                            notInAssmb.AddRefPg(refRef);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Cns.ReportException("Failed listing signatures not found in the assemblies, at:\r\n   " + fPath, ex.Message);
                return false;
            }
            return true;
        }   // *** end of ListSignaturesNotInAssemblies() ***

        /// <summary>
        /// Pairs removed pages with added ones in the same namespace and context that share a first
        /// base-name segment, as GetName gives, e.g. "Run" from "Run_Bar_M". Once a removed page
        /// finds a partner, every later removed and added page with that name in the context is
        /// recorded too. Removed pages for which IsRecorded returns true are skipped.
        /// </summary>
        private static bool ListChangeMatches()
        {
            try
            {
                for (int iNs = 0; iNs < notInAssmb.nsList.Count; iNs++)
                {
                    string nsKey = notInAssmb.nsList.Keys[iNs];
                    SortedList<string, List<refPg>> newPgs;
                    if (added.nsList.TryGetValue(nsKey, out newPgs))
                    {
                        SortedList<string, List<refPg>> removePgs = notInAssmb.nsList.Values[iNs];
                        for (int iCxt = 0; iCxt < removePgs.Count; iCxt++)
                        {
                            string cxtKey = removePgs.Keys[iCxt];
                            List<refPg> newRefs;
                            if (newPgs.TryGetValue(cxtKey, out newRefs))
                            {
                                List<refPg> remRefs = removePgs.Values[iCxt];
                                // If context exists for both pages to add and remove, let's see if there are match-ups...
                                //   First search for matching names in the remove entries, then the add entries...
                                for (int iRem = 0; iRem < remRefs.Count; iRem++)
                                {
                                    string remName = GetName(remRefs[iRem].fBase);
                                    if (matchedAddRems.IsRecorded(remRefs[iRem], remName))
                                    {
                                        continue;    // *** LOOP POINT ***
                                    }

                                    // Now search through into the add list for any match...
                                    int iAdd;
                                    // Finds the first added page with the same name; with none,
                                    // this removed page stays unmatched.
                                    for (iAdd = 0; iAdd < newRefs.Count; iAdd++)
                                    {
                                        if (GetName(newRefs[iAdd].fBase) == remName)
                                        {
                                            break;    // *** EXIT POINT ***
                                        }
                                    }
                                    if (iAdd >= newRefs.Count)
                                    {
                                        continue;    // *** LOOP POINT ***
                                    }

                                    // Now loop though the lists to add all the matched entries...
                                    matchedAddRems.AddRefPg(remName, remRefs[iRem], false);
                                    matchedAddRems.AddRefPg(remName, newRefs[iAdd], true);
                                    int i = iRem + 1;
                                    for (; i < remRefs.Count; i++)
                                    {
                                        if (GetName(remRefs[i].fBase) == remName)
                                        {
                                            matchedAddRems.AddRefPg(remName, remRefs[i], false);
                                        }
                                    }
                                    for (i = iAdd + 1; i < newRefs.Count; i++)
                                    {
                                        if (GetName(newRefs[i].fBase) == remName)
                                        {
                                            matchedAddRems.AddRefPg(remName, newRefs[i], true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Cns.ReportException("Failed listing add/remove signature matches.", ex.Message);
                return false;
            }
            return true;
        }   // *** end of ListChangeMatches() ***

        /// <summary>
        /// Returns the text before the first underscore, or the whole base name when there is none.
        /// </summary>
        private static string GetName(string fBase)
        {
            // return the substring up to the next '_' found...
            int strtPt = fBase.IndexOf('_');
            if (strtPt >= 0)
            {
                return fBase.Substring(0, strtPt);
            }
            return fBase;
        }   // *** end of GetName(string) ***

        /// <summary>
        /// Writes the reports in a fixed order and stops at the first failure. Empty lists write no
        /// files. The not-in-assemblies list is built only here, after all assemblies have stamped
        /// their pages, and the add/remove matching must follow it, since it reads both that list
        /// and added.
        /// </summary>
        private static bool GenerateReports()
        {
            // Format the assembly date for the report headers...
            string assemblyDateStr = assemblyDate.ToString(Cns.fullDateFormat);

            // Generate behavior report...
            if (!ReportDupRefPgs(assemblyDateStr)
                || !ReportList(changed, chgReportBase, chgReportTitle, assemblyDateStr, true)
                || !ReportListTabbed(added, newPgsReportBase, newPgsReportTitle, assemblyDateStr)
                || !ReportList(notInToc, notInTocReportBase, notInTocReportTitle, assemblyDateStr, true))
            {
                return false;    // *** EXIT POINT ***
            }

            // Reports that take a little more prep...
            notInAssmb = new nmSpcItems(512);
            if (!ListSignaturesNotInAssemblies() || !ReportList(notInAssmb, notInAssmbReportBase, notInAssmbReportTitle, assemblyDateStr, true))
            {
                return false;    // *** EXIT POINT ***
            }

            matchedAddRems = new rpMatch(32);
            if (!ListChangeMatches() || !ReportChangeMatches(assemblyDateStr))
            {
                return false;    // *** EXIT POINT ***
            }
            return true;    //** successful exit ***
        }   // *** end of GenerateReports() ***

        /// <summary>
        /// Opens the shared text and HTML writers on "&lt;fBase&gt;.txt" and "&lt;fBase&gt;.htm" in
        /// the build output folder and writes their headers. Text headings are centred in 80
        /// columns: a 21-character title pads to (80+21)/2 = 50, i.e. 29 leading spaces. The HTML
        /// title element is left open after HtmlStart for HtmlPreface to close.
        /// </summary>
        private static bool StartReport(string fBase, string fTitle, string assemblyDateStr)
        {
            try
            {
                swText = new StreamWriter(hGenOutputPath + fBase + ".txt");
                swHtml = new StreamWriter(hGenOutputPath + fBase + ".htm");

                swText.Write(hGenBannerStr);
                string upTitle = fTitle.ToUpper();
                swText.WriteLine(upTitle.PadLeft((80 + upTitle.Length) / 2));
                upTitle = "Assemblies of: " + assemblyDateStr;
                swText.WriteLine(upTitle.PadLeft((80 + upTitle.Length) / 2));
                swText.WriteLine(Cns.singleLine());

                swHtml.Write(HtmlStart);
                swHtml.Write(fTitle);
                for (int i = 0; i < HtmlPreface.Length; i++)
                {
                    swHtml.WriteLine(HtmlPreface[i]);
                }
                swHtml.WriteLine("<h1>" + fTitle + "</h1>");
                swHtml.WriteLine(para_assemblies + "(Build Number " + BuildNumber +" of " + assemblyDateStr + ")</p>");
            }
            catch (Exception ex)
            {
                Cns.ReportException("Failed to start the '" + fTitle + "' report.", ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            return true;    // *** successful exit ***
        }   // *** end of StartReport(string, string, string, string) ***

        /// <summary>
        /// Closes and clears both report writers so the next StartReport begins from fresh writers.
        /// </summary>
        private static void quitReporting()
        {
            // If an open report failed, make sure we clean up file handles, and empty the container...
            swText.Close();
            swText.Dispose();
            swText = null;
            swHtml.Close();
            swHtml.Dispose();
            swHtml = null;
        }   // *** end of quitReporting() ***

        /// <summary>
        /// Appends the item total when count is positive, closes the HTML body, then flushes,
        /// closes and clears both writers and logs the count to the console.
        /// </summary>
        private static bool EndReport(string fTitle, int count)
        {
            try
            {
                if (count > 0)
                {
                    string endStr = "Total number of items: " + count.ToString();
                    swText.WriteLine(fBaseIndent + endStr);
                    swHtml.WriteLine(para_count + endStr + endPara);
                }

                swText.Flush();
                swText.Close();
                swText.Dispose();
                swText = null;

                swHtml.WriteLine(endHtmlFile);
                swHtml.Flush();
                swHtml.Close();
                swHtml.Dispose();
                swHtml = null;
            }
            catch (Exception ex)
            {
                Cns.ReportException("Failed to end the '" + fTitle + "' report.", ex.Message);
                return false;    // *** EXIT POINT ***
            }
            Cns.Report("    Generated:  " + fTitle + "   (" + count.ToString() + " items)");
            return true;    // *** successful exit ***
        }   // *** end of EndReport(string) ***

        /// <summary>
        /// Writes one page's record to both reports. The heading is the base name when useFBase is
        /// set or no item name exists, otherwise the item name with the file name as detail. Then
        /// come assembly, namespace, TOC and doc-source facts, with problem lines where a fact is
        /// missing, then any recorded differences.
        /// </summary>
        private static bool WriteRefPgReport(refPg rp, bool useFBase)
        {
            try
            {
                if (useFBase || rp.name == null)
                {
                    // Report detail...
                    swText.WriteLine(Cns.newLn + fBaseIndent + rp.fBase);
                    swHtml.WriteLine(para_fBase + rp.fBase + para_fBase_end);
                    if (rp.name != null)
                    {
                        string str = "Item name: " + rp.name;
                        swText.WriteLine(lineIndent + str);
                        swHtml.WriteLine(para_detail + str + endPara);
                    }
                }
                else
                {
                    // Report detail...
                    swText.WriteLine(Cns.newLn + fBaseIndent + rp.name);
                    swHtml.WriteLine(para_fBase + rp.name + para_fBase_end);
                    string str = "File name: " + rp.fBase;
                    swText.WriteLine(lineIndent + str);
                    swHtml.WriteLine(para_detail + str + endPara);
                }

                if (rp.iAssembly < 0)
                {
                    swText.WriteLine(lineIndent + notFoundInAssemblies);
                    swHtml.WriteLine(para_problem + notFoundInAssemblies + endPara);
                }
                else
                {
                    // Keys give the assembly's configuration id and Values its path; iAssembly
                    // indexes the same sorted list.
                    string str = "Assembly= " + assemblies.Keys[rp.iAssembly] + "   (" + Path.GetFileName(assemblies.Values[rp.iAssembly].path) + ")";
                    swText.WriteLine(lineIndent + str);
                    swHtml.WriteLine(para_detail + str + endPara);
                }

                // Index 0 is the "[Namespace NOT KNOWN]" entry, so only a negative index counts as
                // not set.
                if (rp.iNamespace < 0)
                {
                    swText.WriteLine(lineIndent + namespaceNotSet);
                    swHtml.WriteLine(para_problem + namespaceNotSet + endPara);
                }
                else
                {
                    string str = "Namespace= " + nameSpaces[rp.iNamespace];
                    swText.WriteLine(lineIndent + str);
                    swHtml.WriteLine(para_detail + str + endPara);
                }

                if (rp.iTocFile >= 0)
                {
                    // Report detail...
                    swText.Write(lineIndent + foundInStr);
                    swHtml.Write(para_detail + foundInStr);
                    string str = hxtFiles.Keys[rp.iTocFile] + tocStr;
                    swText.WriteLine(str);
                    swHtml.WriteLine(str + endPara);
                    if (rp.iDocSrcRoot < 0)
                    {
                        swText.WriteLine(butNotInDocsStr);
                        swHtml.WriteLine(para_problem + butNotInDocsStr + endPara);
                    }
                }

                if (rp.iDocSrcRoot >= 0)
                {
                    // Report detail...
                    string str = docSrcPaths.Keys[rp.iDocSrcRoot] + srcFilesStr + rp.docSrcSubPath + ")";
                    swText.WriteLine(lineIndent + str);
                    swHtml.WriteLine(para_detail + str + endPara);
                    if (rp.iTocFile < 0)
                    {
                        swText.WriteLine(butNotInTocStr);
                        swHtml.WriteLine(para_problem + butNotInTocStr + endPara);
                    }
                }
                else
                {
                    swText.WriteLine(lineIndent + notDocumented);
                    swHtml.WriteLine(para_problem + notDocumented + endPara);
                }

                // Differences are listed only for pages flagged as changed whose diffs list
                // exists, one line each with the XPath, item name, assembly value and doc value.
                if (rp.isChanged && rp.diffs != null)
                {
                    swText.WriteLine(lineIndent + differencesStr);
                    swHtml.WriteLine(para_problem + differencesStr + endPara);
                    for (int i1 = 0; i1 < rp.diffs.Count; i1++)
                    {
                        diff df = rp.diffs[i1];
                        string str = "Element XPath=\"" + df.xPath + "\",  Name=\"" + df.itemName + "\",  code=\"" + df.assmbVal + "\",  docs=\"" + df.docVal + "\"";
                        swText.WriteLine(diffIndent + str);
                        swHtml.WriteLine(para_diff + str + endPara);
                    }
                }
            }
            catch (Exception ex)
            {
                Cns.ReportException("Failed writing ref-page record for: " + rp.fBase, ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            return true;    // *** successful exit ***
        }   // *** end of WriteRefPgReport(refPg) ***

        /// <summary>
        /// Like WriteRefPgReport for the HTML file, but the text file gets one tab-separated row
        /// per page: two tabs, name or base name, the assembly file name, and "[CHANGED]" when
        /// differences exist. Each row begins with a newline, so a row ends when the next write
        /// starts.
        /// </summary>
        private static bool WriteTabbedRefPgReport(refPg rp)
        {
            try
            {
                if (rp.name == null)
                {
                    // Report detail...
                    swText.Write(Cns.newLn + tab + tab + rp.fBase);
                    swHtml.WriteLine(para_fBase + rp.fBase + para_fBase_end);
                }
                else
                {
                    // Report detail...
                    swText.Write(Cns.newLn + tab + tab + rp.name);
                    swHtml.WriteLine(para_fBase + rp.name + para_fBase_end);
                    swHtml.WriteLine(para_detail + "File name: " + rp.fBase + endPara);
                }

                if (rp.iAssembly < 0)
                {
                    swText.Write(tab + notFoundInAssemblies);
                    swHtml.WriteLine(para_problem + notFoundInAssemblies + endPara);
                }
                else
                {
                    string asmName = Path.GetFileName(assemblies.Values[rp.iAssembly].path);
                    swText.Write(tab + asmName);
                    swHtml.WriteLine(para_detail + "Assembly= " + assemblies.Keys[rp.iAssembly] + "   (" + asmName + ")" + endPara);
                }

                if (rp.iNamespace < 0)
                {
                    swHtml.WriteLine(para_problem + namespaceNotSet + endPara);
                }
                else
                {
                    swHtml.WriteLine(para_detail + "Namespace= " + nameSpaces[rp.iNamespace] + endPara);
                }

                if (rp.iTocFile >= 0)
                {
                    // Report detail...
                    swHtml.WriteLine(para_detail + foundInStr + hxtFiles.Keys[rp.iTocFile] + tocStr + endPara);
                    if (rp.iDocSrcRoot < 0)
                    {
                        swHtml.WriteLine(para_problem + butNotInDocsStr + endPara);
                    }
                }

                if (rp.iDocSrcRoot >= 0)
                {
                    // Report detail...
                    swHtml.WriteLine(para_detail + docSrcPaths.Keys[rp.iDocSrcRoot] + srcFilesStr + rp.docSrcSubPath + ")" + endPara);
                    if (rp.iTocFile < 0)
                    {
                        swHtml.WriteLine(para_problem + butNotInTocStr + endPara);
                    }
                }
                else
                {
                    swHtml.WriteLine(para_problem + notDocumented + endPara);
                }

                if (rp.isChanged && rp.diffs != null)
                {
                    swText.Write(tab + "[CHANGED]");
                    swHtml.WriteLine(para_problem + differencesStr + endPara);
                    for (int i1 = 0; i1 < rp.diffs.Count; i1++)
                    {
                        diff df = rp.diffs[i1];
                        string str = "Element XPath=\"" + df.xPath + "\",  Name=\"" + df.itemName + "\",  code=\"" + df.assmbVal + "\",  docs=\"" + df.docVal + "\"";
                        swHtml.WriteLine(para_diff + str + endPara);
                    }
                }
            }
            catch (Exception ex)
            {
                Cns.ReportException("Failed writing ref-page record for: " + rp.fBase, ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            return true;    // *** successful exit ***
        }   // *** end of WriteTabbedRefPgReport(refPg) ***

        /// <summary>
        /// Lists every base name found under more than one doc-source folder, giving the first-seen
        /// folder and the later one. With no duplicates no files are written.
        /// </summary>
        private static bool ReportDupRefPgs(string assemblyDateStr)
        {
            if (dupPgs == null || dupPgs.Count < 1)
            {
                return true;    // *** EXIT POINT ***
            }

            if (!StartReport(dupPgsReportBase, dupPgsReportTitle, assemblyDateStr))
            {
                return false;    // *** EXIT POINT ***
            }

            // Produce text, xml, and html-report items...
            try
            {
                for (int iDup = 0; iDup < dupPgs.Count; iDup++)
                {
                    dupRefPg dup = dupPgs[iDup];

                    // Report duplicate detail...
                    swText.WriteLine(Cns.newLn + fBaseIndent + dup.fBase);
                    swHtml.WriteLine(para_fBase + dup.fBase + para_fBase_end);
                    string str = locStr + dup.locA;
                    swText.WriteLine(lineIndent + str);
                    swHtml.WriteLine(para_detail + str + endPara);
                    str = locStr + dup.locB;
                    swText.WriteLine(lineIndent + str);
                    swHtml.WriteLine(para_detail + str + endPara);
                }
            }
            catch (System.Exception ex)
            {
                Cns.ReportException("Failed writing the " + dupPgsReportTitle, ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            if (EndReport(dupPgsReportTitle, dupPgs.Count))
            {
                return true;    // *** successful exit ***
            }
            quitReporting();
            return false;    // *** EXIT POINT ***
        }   // *** end of ReportDupRefPgs(string) ***

        /// <summary>
        /// Writes a namespace, context, page report from one nmSpcItems list; both sorted lists are
        /// walked in key order. iCheck counts the pages written and becomes the total EndReport
        /// prints.
        /// </summary>
        private static bool ReportList(nmSpcItems list, string fBase, string fTitle, string assemblyDateStr, bool useFBase)
        {
            if (list.nsList.Count < 1)
            {
                return true;    // *** EXIT POINT ***
            }

            if (!StartReport(fBase, fTitle, assemblyDateStr))
            {
                return false;    // *** EXIT POINT ***
            }
            
            // Produce text, xml, and html-report items...
            int iCheck = 0;
            try
            {
                for (int iNs = 0; iNs < list.nsList.Count; iNs++)
                {
                    string nsKey = list.nsList.Keys[iNs];
                    SortedList<string, List<refPg>> refList = list.nsList.Values[iNs];

                    // Report change detail...
                    swText.WriteLine(Cns.newLn + "Namespace:  " + nsKey);
                    swHtml.WriteLine(para_nmspc + "Namespace:  " + nsKey + para_nmspc_end);
                    for (int iCxt = 0; iCxt < refList.Count; iCxt++)
                    {
                        string cxtKey = refList.Keys[iCxt];
                        List<refPg> cList = refList.Values[iCxt];

                        // Report change detail...
                        swText.WriteLine(Cns.newLn + contextIndent + contextStr + cxtKey);
                        swHtml.WriteLine(para_context + contextStr + cxtKey + para_context_end);
                        for (int iPg = 0; iPg < cList.Count; iPg++)
                        {
                            if (!WriteRefPgReport(cList[iPg], useFBase))
                            {
                                goto WriteReportFailed;    // *** EXIT POINT ***
                            }
                            iCheck++;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Cns.ReportException("Failed writing the " + fTitle + " Report", ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            if (EndReport(fTitle, iCheck))
            {
                return true;    // *** successful exit ***
            }
        WriteReportFailed:
            quitReporting();
            return false;    // *** EXIT POINT ***
        }   // *** end of ReportList(nmSpcItems, string, string, bool) ***

        private static bool ReportListTabbed(nmSpcItems list, string fBase, string fTitle, string assemblyDateStr)
        {
            if (list.nsList.Count < 1)
            {
                return true;    // *** EXIT POINT ***
            }

            if (!StartReport(fBase, fTitle, assemblyDateStr))
            {
                return false;    // *** EXIT POINT ***
            }
            
            // Produce text, xml, and html-report items...
            int iCheck = 0;
            try
            {
                for (int iNs = 0; iNs < list.nsList.Count; iNs++)
                {
                    string nsKey = list.nsList.Keys[iNs];
                    SortedList<string, List<refPg>> refList = list.nsList.Values[iNs];

                    // Report change detail...
                    swText.Write(Cns.newLn + Cns.newLn + nsKey);
                    swHtml.WriteLine(para_nmspc + "Namespace:  " + nsKey + para_nmspc_end);
                    for (int iCxt = 0; iCxt < refList.Count; iCxt++)
                    {
                        string cxtKey = refList.Keys[iCxt];
                        List<refPg> cList = refList.Values[iCxt];

                        // Report change detail...
                        swText.Write(Cns.newLn + tab + cxtKey);
                        swHtml.WriteLine(para_context + contextStr + cxtKey + para_context_end);
                        for (int iPg = 0; iPg < cList.Count; iPg++)
                        {
                            if (!WriteTabbedRefPgReport(cList[iPg]))
                            {
                                goto WriteReportFailed;    // *** EXIT POINT ***
                            }
                            iCheck++;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Cns.ReportException("Failed writing the " + fTitle + " Report", ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            if (EndReport(fTitle, iCheck))
            {
                return true;    // *** successful exit ***
            }
        WriteReportFailed:
            quitReporting();
            return false;    // *** EXIT POINT ***
        }   // *** end of ReportListTabbed(nmSpcItems, string, string) ***

        /// <summary>
        /// Writes the add/remove matches grouped by namespace, context and shared name: each group
        /// lists its removed pages first, then its added ones, always headed by base name.
        /// </summary>
        private static bool ReportChangeMatches(string assemblyDateStr)
        {
            if (matchedAddRems.list.Count < 1)
            {
                return true;    // *** EXIT POINT ***
            }

            if (!StartReport(chgMatchBase, chgMatchTitle, assemblyDateStr))
            {
                return false;    // *** EXIT POINT ***
            }

            // Produce text, xml, and html-report items...
            int iCheck = 0;
            try
            {
                // Loop through by namespace folders...
                for (int iNs = 0; iNs < matchedAddRems.list.Count; iNs++)
                {
                    string nsKey = matchedAddRems.list.Keys[iNs];
                    SortedList<string, SortedList<string, matchList>> nsList = matchedAddRems.list.Values[iNs];

                    // Report change detail...
                    swText.WriteLine(Cns.newLn + "Namespace:  " + nsKey);
                    swHtml.WriteLine(para_nmspc + "Namespace:  " + nsKey + para_nmspc_end);
                    for (int iCxt = 0; iCxt < nsList.Count; iCxt++)
                    {
                        string cxtKey = nsList.Keys[iCxt];
                        SortedList<string, matchList> cxtList = nsList.Values[iCxt];
                        for (int iSwap = 0; iSwap < cxtList.Count; iSwap++)
                        {
                            string swapKey = cxtList.Keys[iSwap];
                            matchList ml = cxtList.Values[iSwap];

                            // Report change detail...
                            swText.WriteLine(Cns.newLn + contextIndent + contextStr + cxtKey + ": " + swapKey);
                            swHtml.WriteLine(para_context + contextStr + cxtKey + ": " + swapKey + para_context_end);

                            // Write removed pages...
                            int i;
                            for (i = 0; i < ml.rem.Count; i++)
                            {
                                if (!WriteRefPgReport(ml.rem[i], true))
                                {
                                    goto WriteReportFailed;    // *** EXIT POINT ***
                                }
                                iCheck++;
                            }

                            // Write added pages...
                            for (i = 0; i < ml.add.Count; i++)
                            {
                                if (!WriteRefPgReport(ml.add[i], true))
                                {
                                    goto WriteReportFailed;    // *** EXIT POINT ***
                                }
                                iCheck++;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Cns.ReportException("Failed writing the " + chgMatchTitle, ex.Message);
                quitReporting();
                return false;    // *** EXIT POINT ***
            }
            if (EndReport(chgMatchTitle, iCheck))
            {
                return true;    // *** successful exit ***
            }
        WriteReportFailed:
            quitReporting();
            return false;    // *** EXIT POINT ***
        }   // *** end of ReportChangeMatches(nmSpcItems, string, string) ***

        /// <summary>
        /// Reads the 'Content' or other specified attribute of an XML tag beginning at the start position.  This could have an attribute value
        /// that is quoted in single or double quotes, or an unquoted value (which would have to end with a ' ' or a '/').  If an attribute is not
        /// found, then the method returns false and sends back an empty string.  If the value needed for the attrName arg can be found, then it
        /// is returned in the output string, and the method returns true.
        /// </summary>
        /// <param name="fileStr">XML string to parse for subsequent attribute value.</param>
        /// <param name="attrName">Attribute whose value is to be gotten from the current XML string.</param>
        /// <param name="iStart">The index at which to start searching for the attribute name.</param>
        /// <param name="attrTxt">A string holding the desired attribute's value.</param>
        /// <returns>True if successful, false if there was an exception.</returns>
        public static bool GetXmlAttributeText(string fileStr, string attrName, int iStart, out string attrTxt)
        {
            // Each pass finds the next occurrence of attrName; the search continues past
            // occurrences not followed by '=' and a quote, so unquoted values are never returned.
            // For `<syntax namespace="System.Foo">` searched from 7, the name is found at 8, '='
            // at 17, the quote at 18, the closing quote at 29, giving "System.Foo".
            attrTxt = Cns.emptyStr;
            int iEnd = -1;
            do
            {
                // Find the attribute name in the string...
                iStart = fileStr.IndexOf(attrName, iStart);

                // If none, then report an error...
                if (iStart < 0)
                {
                    return false;
                }
                iStart += attrName.Length;

                // Next, find the '=' (there could be whitespace)...
                while (Char.IsWhiteSpace(fileStr[iStart]))
                {
                    iStart++;
                }
                if (fileStr[iStart] == '=')
                {
                    // Trim past any whitespace after the '='...
                    while (Char.IsWhiteSpace(fileStr[++iStart]))
                    {
                        // Intentionally blank
                    }

                    // See if it's quoted (if not we'll look for a closing '/' or '>')...
                    if (fileStr[iStart] == '"' || fileStr[iStart] == '\'')
                    {
                        // If it's quoted, advance past any whitespace after the quote...
                        char quoteChar = fileStr[iStart];
                        // Leading whitespace inside the quotes is skipped here and trailing
                        // whitespace trimmed below. For an empty value "" this lands on the
                        // closing quote, so iEnd equals iStart and false is returned.
                        while (Char.IsWhiteSpace(fileStr[++iStart]))
                        {
                            // Intentionally blank
                        }
                        // Saturation-search for the closing quote...
                        iEnd = fileStr.IndexOf(quoteChar, iStart);
                        break;
                    }
                }
            } while (iStart < fileStr.Length);

            // Check for second quote...
            if (iEnd <= iStart)
            {
                return false;
            }

            // Return the string with any leading or trailing whitespace removed...
            attrTxt = fileStr.Substring(iStart, iEnd - iStart).Trim();
            return true;
        }   // *** end of GetXmlAttributeText(string, string, int, out string) ***

        /// <summary>
        /// Loads a whole XML file into a DOM with whitespace dropped and a null resolver so
        /// external references are not fetched. It returns null after reporting on any failure; the
        /// reader is closed only on success.
        /// </summary>
        public static XmlDocument GetXmlDocument(string xmlFileSpec)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                XmlTextReader xReader = new XmlTextReader(xmlFileSpec);
                xReader.WhitespaceHandling = WhitespaceHandling.None;
                xReader.XmlResolver = null;
                xDoc.Load(xReader);
                xReader.Close();
                return xDoc;
            }
            catch (Exception ex)
            {
                Cns.ReportException("Failed to load the XML file at:" + nxtLn + xmlFileSpec, ex.Message);
                return null;    // *** EXIT POINT ***
            }
        }   // *** end of GetXmlDocument(string) ***

        /// <summary>
        /// Closes any reader left open, opens the file with the shared settings, and moves to
        /// content so the reader starts on the document element. Only opening failures are caught.
        /// </summary>
        private static bool StartGlobalXmlReader(string xmlFileSpec, string description)
        {
            StopGlobalXmlReader();
            try
            {
                globalXr = XmlReader.Create(xmlFileSpec, xmlReadSets);
            }
            catch (Exception ex)
            {
                Cns.ReportProblemException("Failed to open the " + description + " XML file:" + nxtLn + xmlFileSpec, ex.Message);
                return false;    // *** EXIT POINT ***
            }
            
            globalXr.Read();
            globalXr.MoveToContent();
            return true;    // *** successful exit ***
        }   // *** end of StartGlobalXmlReader(string, string) ***

        /// <summary>
        /// Safe to call repeatedly; the reader is cleared so the next start opens a new one.
        /// </summary>
        private static void StopGlobalXmlReader()
        {
            if (globalXr != null)
            {
                globalXr.Close();
                globalXr = null;
            }
        }   // *** end of StopGlobalXmlReader() ***
        #endregion  // *** end of Methods ***

        #region Variables
        // Global variable [field] definitions...
        // Lookups & lists, used by various routines...
        public static StringComparer cmpS = StringComparer.InvariantCultureIgnoreCase;
        /// <summary>
        /// Comparer for refPgs keys: invariant culture and case-sensitive.
        /// </summary>
        public static StringComparer cmpI = StringComparer.InvariantCulture;
        /// <summary>
        /// Created on the first duplicate; null means no duplicates were found.
        /// </summary>
        public static List<dupRefPg> dupPgs = null;
        /// <summary>
        /// Position in assemblies of the assembly being processed, stamped onto page entries.
        /// </summary>
        public static int iAssembly;
        public static DateTime assemblyDate;
        /// <summary>
        /// Central catalog keyed by page base name; each entry carries the indexes set by the
        /// doc-source, TOC and assembly passes.
        /// </summary>
        public static SortedList<string, refPg> refPgs;
        public static SortedList<string, hxtToc> hxtFiles;
        public static SortedList<string, docPath> docSrcPaths;
        public static SortedList<string, assembly> assemblies;
        /// <summary>
        /// Report lists grouped by namespace and then context; notInAssmb is built only during
        /// report generation.
        /// </summary>
        public static nmSpcItems changed;
        public static nmSpcItems added;
        public static nmSpcItems notInAssmb;
        public static nmSpcItems notInToc;
        public static rpMatch matchedAddRems;
        /// <summary>
        /// Reverse map of nameSpaces, kept in step with it by GetNamespaceIndex.
        /// </summary>
        public static SortedList<string, int> namespcIndex;

        // Variables used to format-define & load Syntax Changes & Missing-Item reports...
        public static string BuildNumber = null;
        public static List<string> nameSpaces;
        public static char[] quotes = new char[] { '"', '\'' };
        /// <summary>
        /// Shared by StartReport, the record writers and EndReport; only one report is open at a
        /// time.
        /// </summary>
        public static StreamWriter swText;
        public static StreamWriter swHtml;
        public static string chgReportBase = "ChangesReport";
        public static string chgReportTitle = "Syntax Changes Report";
        public static string dupPgsReportBase = "DuplicatePagesReport";
        public static string dupPgsReportTitle = "Duplicate Reference Pages Report";
        public static string newPgsReportBase = "NewItemsReport";
        public static string newPgsReportTitle = "New Items Not Previously Documented";
        public static string notInTocReportBase = "NotInTocReport";
        public static string notInTocReportTitle = "Reference Pages NOT Appearing in the Table of Contents";
        public static string notInAssmbReportBase = "NotInAssmbReport";
        public static string notInAssmbReportTitle = "Documented Items NOT Found in the Assemblies";
        public static string chgMatchBase = "AddRemoveMatches";
        public static string chgMatchTitle = "Report of Add/Remove Matches";

        // Variables used for input and output files...
        public static XmlReaderSettings xmlReadSets;
        /// <summary>
        /// The one .hxt reader, opened by StartGlobalXmlReader and closed by StopGlobalXmlReader.
        /// </summary>
        public static XmlReader globalXr;
        public static XmlWriterSettings xmlWriteSets;
        public static XslCompiledTransform mRefXform;
        public static XslCompiledTransform xGenXform;
        public static string htmExtension = ".htm";
        public static string txtExtension = ".txt";
        public static string xmlExtension = ".xml";
        public static string xmlFileFilter = "*.xml";

        // Config-related settings...
        public static string hGenAppName = "hGen.exe";
        public static string hGenVerStr = "Version 0.9 of August 1, 2008";
        /// <summary>
        /// The leading backslash lets this be appended directly to the startup folder path.
        /// </summary>
        public static string hGenCfgName = @"\hGenConfig.xml";
        public static string hGenCfgFile;
        public static string hGenBannerStr;

        // Folders defined in the config XML...
        public static string hGenOutputBase = "hGen_Build_";
        /// <summary>
        /// Output folder names end with a backslash so they can be concatenated into nested paths.
        /// </summary>
        public static string iXmlOutputName = @"IntermediateXML\";
        public static string mRefOutputName = @"mRef_XML\";
        public static string cDocOutputName = @"cDoc_XML\";
        public static string xanxOutputName = @"xanx_XML\";
        public static string hGenRefPgName = @"RefPages\";
        public static string hGenOutputRootId = "hGenOutputRoot";
        /// <summary>
        /// Id of the configuration folder that receives the build number.
        /// </summary>
        public static string hGenBuildRootId = "BuildRoot";
        public static string hGenOutputRoot;
        public static string hGenOutputPath;
        public static string mRefOutputPath;
        public static string cDocOutputPath;
        public static string xanxOutputPath;
        public static string rPgsOutputPath;

        // Files defined in the config XML...
        public static string mRefBuilderExeId = "mRefBuilderExe";
        public static string mRefToCDocMLXslId = "mRefToCDocMLXsl";
        public static string cDocExeId = "cDocExe";
        public static string xGenXslId = "xGenXsl";
        public static string htmlXslId = "htmlXsl";
        public static string cDocExe, mRefBuilderExe;
        public static string mRefToCDocXsl, xGenXsl, htmlXsl;

        // Constant definitions for calling tools...
        public static string docSourcesType = "docSources";
        public static string assemblyType = "assembly";
        public static string hxtFileType = "hxtFile";
        public static string refRootType = "refRoot";
        /// <summary>
        /// Folder info value that excludes a doc source from the not-in-assemblies check.
        /// </summary>
        public static string ignoreStr = "IgnoreNotFoundInAssemblies";
        /// <summary>
        /// Set by Main for each doc-source root before the recursive listing reads it.
        /// </summary>
        public static int iDocSourcePath;
        public static int docSourcePathLen;

        // Constants used for manipulating XML files and attributes...
        public static string tocRootName = "HelpTOC";
        public static string tocNodeName = "HelpTOCNode";
        /// <summary>
        /// Attribute names are matched case-sensitively by XmlReader.GetAttribute.
        /// </summary>
        public static string tocUrlAttr = "Url";
        /// <summary>
        /// Absolute XPath of the page elements inside each xanx file.
        /// </summary>
        public static string refPgEltXPath = "/xanxs/xanx";
        public static string pgContainerName = "xanxs";
        public static string pgEltName = "xanx";
        public static string namespaceName = "namespace";
        public static string returnName = "return";
        public static string typeName = "type";

        // Constants used for formatting output strings...
        public static char[] trimList = new char[] { ' ', '_', '\t' };
        public static string tab = "\t";
        /// <summary>
        /// A line break plus nine spaces, so continuation lines of console messages line up under
        /// the message text.
        /// </summary>
        public static string nxtLn = "\r\n         ";
        public static string contextIndent = "  ";
        public static string contextStr = "Context: ";
        public static string locStr = "Location: ";
        /// <summary>
        /// Indents of 4, 6 and 8 spaces set the text-report hierarchy of page heading, detail line
        /// and difference line.
        /// </summary>
        public static string fBaseIndent = "    ";
        public static string lineIndent = "      ";
        public static string diffIndent = "        ";

        // String constants...
        public static string errStr_hGenErr = "hGen_ERROR";
        public static string errStr_NoFolderId = "No folder in the configuration file has id=\"";
        public static string errStr_NoFileId = "No file in the configuration file has id=\"";
        public static string errStr_NoStringId = "No string in the configuration file has id=\"";
        public static string errStr_EndNoFound = "\"!";
        public static string errStr_The = "The ";
        public static string errStr_DoesNotExist = " specified in the configuration file does not exist!";
        public static string unknownStr = "[unknown]";
        public static string noneStr = "[none]";
        public static string notFoundInAssemblies = "[NOT FOUND IN ASSEMBLIES]";
        /// <summary>
        /// Stored at index 0 of nameSpaces and printed for pages whose namespace could not be read.
        /// </summary>
        public static string unknownNmSpcStr = "[Namespace NOT KNOWN]";
        public static string andStr = " and ";
        public static string foundInStr = "Found in: ";
        public static string tocStr = " Table of Contents";
        public static string srcFilesStr = " Source files  (at: ";
        public static string notDocumented = "[NOT DOCUMENTED]";
        public static string namespaceNotSet = "[Namespace not set]";
        public static string differencesStr = "The following CHANGES were found:";
        public static string butNotInDocsStr = "(But was NOT found in the documentation source tree)";
        public static string butNotInTocStr = "(But was NOT found in any .hxt Table-of-Contents file)";

        // Constants to use for composing the Html map file...
        public static string para_nmspc = "<h2>";
        public static string para_nmspc_end = "</h2>";
        /// <summary>
        /// HTML reports use h2 for namespaces, h3 for contexts, h4 for page headings, and classed
        /// paragraphs whose styles come from HtmlPreface.
        /// </summary>
        public static string para_context = "<h3>";
        public static string para_context_end = "</h3>";
        public static string para_fBase = "<h4>";
        public static string para_fBase_end = "</h4>";
        public static string para_assemblies = "<p class=\"assemblies\">";
        public static string para_problem = "<p class=\"problem\">";
        public static string para_detail = "<p class=\"detail\">";
        public static string para_diff = "<p class=\"diff\">";
        public static string para_count = "<p class=\"count\">";
        public static string endPara = "</p>";
        public static string endHtmlFile = "</body></html>";

        // Html prefaces...
        public static string HtmlStart = "<html>\r\n<title>";
        /// <summary>
        /// The first entry closes the title element that StartReport leaves open after HtmlStart
        /// and the title, the middle entries are style rules for the headings and paragraph classes
        /// used in reports, and the last opens the body that EndReport closes with endHtmlFile.
        /// </summary>
        public static string[] HtmlPreface = new string[]
{
"</title>\r\n<style type=\"text/css\"><!--\r\n body\r\n {\r\n  background: #FFFFFF;\r\n  color: #000000;\r\n  font-family: Verdana;\r\n  font-style: normal;\r\n  font-weight: normal;\r\n  margin-left: 15;\r\n  margin-top: 10;\r\n  width: 100%;\r\n  font-size: 70%;\r\n }",
@" h1, h2, h3, h4, h5, h6
 {
  font-family: Verdana, Arial, Helvetica, sans-serif;
  margin-top: 18;
  margin-bottom: 8;
  font-weight: bold;
 }",
@" h1
 {
  font-size: 150%;
  color: #003399;
  background-color: #D4DFFF;
  margin-top:3;
  margin-bottom:0;
  padding-top:8;
  padding-left:8;
  padding-bottom:12;
 }",
@" h2
 {
  font-size: 130%;
  color: #003399;
  background-color: #D4DFFF;
  padding-top:6;  padding-left:8;
  padding-bottom:6; }",
@" h3
 {
  font-size: 120%;
  color: #003399;
  background-color: #D4DFFF;
  margin-top:9;
  margin-bottom:4;
  margin-left:16;
  padding-top:3;  padding-bottom:3;  padding-left:8;
 }",
@" h4
 {
  color: #003399;
  font-size: 110%;
  margin-top:9;
  margin-left:32;
  margin-bottom:4;
 }",
@" h5
 {
  font-size: 100%;
  margin-top:9;
  margin-left:48;
  margin-bottom:4;
 }",
@" ul
 {
  margin-top:0;
  margin-left:48;
  margin-bottom:0;
 }",
@" ul p, ol p, dl p
 {
  margin-left: 0em;
 }",
@" p
 {
  margin-top: .6em;
  margin-bottom: .6em;
 }",
@" p.assemblies
 {
  font-size: 125%;
  color: #003399;
  background-color: #D4DFFF;
  margin-top:0;
  margin-bottom: 12;
  padding-left:8;
  padding-bottom:6;
 }",
@" p.problem
 {
  color: #CC0000;
  margin-left: 48;
  margin-top: .1em;
  margin-bottom: .1em;
 }",
@" p.detail
 {
  margin-left: 48;
  margin-top: .1em;
  margin-bottom: .1em;
 }",
@" p.diff
 {
  margin-left: 64;
  margin-top: 0;
  margin-bottom: 0;
 }",
@" p.count
 {
  font-size: 125%;
  color: #003399;
  background-color: #D4DFFF;
  margin-top:16;
  margin-bottom:6;
  padding-top:10;
  padding-left:8;
  padding-bottom:12;
 }",
@" span.error
 {
  color: #FF0000;
 }",
"--></style>\r\n<body>\r\n"
        };
        #endregion  // *** end of Variables ***
    }   // *** end of hGen class definition ***
}   // *** end of namespace definition ***
