/*
 * Abstract base for turning a doc set target into help output, where Create picks a concrete
 * compiler from the target type and Compile drives a fixed sequence. Init settles folders, titles
 * and the help-system, search and index files, then Compile resets the output record, empties the
 * folders, and gives every topic and image a unique output path. It then calls the virtual hooks
 * in order: PreprocessImage per image, ProcessToc, BeforeTopicProcessed, PreprocessTopic per
 * unmerged topic, ProcessTopic per entry of OutputTopicFiles, and FinalizeOutput. Subclasses share
 * state through the protected maps, and the base class never adds to OutputTopicFiles or
 * MergedTopicsMap, so those are filled only by subclass hooks.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.DocSetLibrary.DatabaseModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
    //--------------------------------------------------------------------------------------------------------------------------------

    public abstract class TargetCompiler : Controller
    {
        /// <summary>
        /// Must be set before Compile, because DocSet and every default in Init and InitFolders are
        /// read from it.
        /// </summary>
        public TargetProjectItem Target { get; set; }
        /// <summary>
        /// When left null, Init takes Target.OutputFile, and Compile then clears its dates,
        /// messages and file lists before the build.
        /// </summary>
        public DocSetTargetOutputFile TargetOutput { get; set; }

        public string OutputName { get; set; }
        public string OutputTitle { get; set; }

        /// <summary>
        /// When null, InitFolders uses the target's temporary folder for single-file output and the
        /// target's output folder otherwise; the Data and Content folders are created under it.
        /// </summary>
        public IUrl OutputFolder { get; set; }
        public IUrl OutputDataFolder { get; set; }
        public IUrl OutputContentFolder { get; set; }
        public IUrl OutputImagesFolder { get; set; }

        public IUrl OutputFinalFolder { get; set; }
        public IUrl TemporaryFolder { get; set; }

        /// <summary>
        /// Init sets this to true for compressed, CHM, PDF and XPS targets but never sets it back
        /// to false, so a preset true value stays.
        /// </summary>
        public bool SingleFileOutput { get; set; }

        public DocSet DocSet { get { return Target.DocSet; } }
        protected IUrlList TocSequence { get; set; }
        protected IUrl LastRealTopic { get; set; }
        protected IUrlList OutputFiles { get { return TargetOutput.OutputFiles; } }
        protected DocSetTocFile OutputToc { get; set; }
        protected XamlResourceFile OutputResourceFile { get; set; }

        protected IUrl OutputSubmitPage;
        protected IUrl OutputOnSubmittedPage;

        /// <summary>
        /// This map and Output2SourceFileMap are inverses filled together by GenerateOutputPath for
        /// both topics and images; the reverse map is what detects output-name collisions.
        /// </summary>
        protected Dictionary<IUrl, IUrl> Source2OutputFileMap = new Dictionary<IUrl, IUrl>();
        protected Dictionary<IUrl, IUrl> Output2SourceFileMap = new Dictionary<IUrl, IUrl>();
        protected Dictionary<IUrl, string> Output2TopicIdMap = new Dictionary<IUrl, string>();
        protected Dictionary<IUrl, IUrl> Image2OutputFileMap = new Dictionary<IUrl, IUrl>();
        protected Dictionary<IUrl, IUrl> Topic2OutputFileMap = new Dictionary<IUrl, IUrl>();
        /// <summary>
        /// Keyed by file name without extension, so a later topic with the same name in another
        /// folder replaces the earlier entry.
        /// </summary>
        protected Dictionary<string, IUrl> TopicName2PathMap = new Dictionary<string, IUrl>();
        protected List<IUrl> OutputTopicFiles = new List<IUrl>();
        /// <summary>
        /// Any source topic present here as a key is skipped by the PreprocessTopic loop in
        /// Compile.
        /// </summary>
        protected Dictionary<IUrl, IUrl> MergedTopicsMap = new Dictionary<IUrl, IUrl>();
        protected Dictionary<IUrl, IUrlList> MiniTocMap = new Dictionary<IUrl, IUrlList>();

        //--------------------------------------------------------------------------------------------------------------------------------

        public static TargetCompiler Create(TargetProjectItem target)
        {
            if (target.TargetType == TargetType.XamlHelpComplete || target.TargetType == TargetType.XamlHelpCompressed)
                return new XamlHelpTargetCompiler { Target = target };

            if (target.TargetType.IsSilverlight())
                return new SilverHelpTargetCompiler { Target = target };

            if (target.TargetType == TargetType.XPS)
                return new XpsTargetCompiler { Target = target };

            throw new Exception("Unsupported target type {0}".Fmt(target.TargetType));
        }

        //--------------------------------------------------------------------------------------------------------------------------------

        public void Compile()
        {
            // Captured before Init so the same instant is stored as StartDate and used for the
            // elapsed time at the end.
            var startTime = DateTime.Now;
            ExecContext.LogStandardLine("Generation started {0}".Fmt(startTime).Ellipses());

            // Must run first: the following lines use TargetOutput and the output folders that
            // Init assigns.
            Init();

            TargetOutput.StartDate = startTime;
            TargetOutput.MainFile = null;
            TargetOutput.BuildDate = null;
            TargetOutput.Messages = "";
            TargetOutput.Warnings = "";
            TargetOutput.Errors = "";
            TargetOutput.OutputFiles.Clear();
            TargetOutput.FinalOutputFiles.Clear();

            ExecContext.LogStandardLine("Removing previously generated output".Ellipses());
            FileSystem.Default.EmptyFolder(TemporaryFolder, false);
            FileSystem.Default.EmptyFolder(OutputFolder, false);
            FileSystem.Default.EmptyFolder(OutputFinalFolder, false);

            ExecContext.LogStandardLine("Collecting files to process".Ellipses());
            // The two queries below are deferred, so Count and the foreach each filter pathList
            // again.
            var pathList = DocSet.EnumerateAllPaths();

            var topicFileList = from f in pathList
                                where f.HasExtensionIn(FileExtensions.RalrarexTopic.Extensions)
                                select f;

            var topicFileCount = topicFileList.Count();
            ExecContext.LogStandardLine("Found {0} topics to process".Fmt(topicFileCount));

            foreach (var sourceTopicPath in topicFileList)
            {
                // Checked between items, so an abort ends Compile with an exception, and
                // TargetOutput.Save at the end is then never reached.
                ExecContext.ThrowOnAborted();

                if (!IncludeInOutput(sourceTopicPath))
                {
                    ExecContext.LogStandardLine("Topic {0} is excluded from this output".Fmt(sourceTopicPath.Name.Quote()));
                    continue;
                }

                TopicName2PathMap[sourceTopicPath.NameWithoutExtension] = sourceTopicPath;
                // Also records the pair in Source2OutputFileMap and Output2SourceFileMap, so later
                // names avoid this output path.
                var outputTopicPath = GenerateOutputPath(sourceTopicPath);
                Topic2OutputFileMap[sourceTopicPath] = outputTopicPath;
            }

            var imageFileList = from f in pathList
                                where f.HasExtensionIn(FileExtensions.Image.Extensions)
                                select f;

            var imageFileCount = imageFileList.Count();
            ExecContext.LogStandardLine("Found {0} images to process".Fmt(imageFileCount));

            foreach (var sourceImagePath in imageFileList)
            {
                ExecContext.ThrowOnAborted();
                if (!IncludeInOutput(sourceImagePath))
                {
                    ExecContext.LogStandardLine("Image {0} is excluded from this output".Fmt(sourceImagePath.Name.Quote()));
                    continue;
                }

                var outputImagePath = GenerateOutputPath(sourceImagePath);
                Image2OutputFileMap[sourceImagePath] = outputImagePath;
            }

            foreach (var entry in Image2OutputFileMap)
            {
                ExecContext.ThrowOnAborted();
                PreprocessImage(entry.Key, entry.Value);
            }

            ProcessToc();

            BeforeTopicProcessed();

            foreach (var entry in Topic2OutputFileMap)
            {
                ExecContext.ThrowOnAborted();
                // Merged topics keep their output mapping but get no preprocessing of their own.
                if (!MergedTopicsMap.ContainsKey(entry.Key)) PreprocessTopic(entry.Key, entry.Value);
            }

            // Only paths that subclass hooks added to OutputTopicFiles are processed here.
            foreach (var outputPath in OutputTopicFiles)
            {
                ExecContext.ThrowOnAborted();
                ProcessTopic(outputPath);
            }

            FinalizeOutput();

            // Checked after FinalizeOutput so an abort during finalizing still skips recording the
            // build date and saving.
            ExecContext.ThrowOnAborted();

            {
                var stopTime = DateTime.Now;
                var elapsedTime = stopTime - startTime;

                TargetOutput.BuildDate = stopTime;
                TargetOutput.Save();

                ExecContext.LogStandardLine("Generation ended {0}.".Fmt(stopTime));
                ExecContext.LogStandardLine("Output generated in {0}".Fmt(elapsedTime.ToPrettyString()));
            }
        }
        //--------------------------------------------------------------------------------------------------------------------------------

        protected BELRIDOR.AppLibrary.XamlHelpHelpSystemFile HelpSystemFile { get; set; }
        protected BELRIDOR.AppLibrary.XamlHelpSearchDatabaseHelpSystemFile SearchDatabaseFile { get; set; }
        protected BELRIDOR.AppLibrary.XamlHelpIndexHelpSystemFile IndexDatabaseFile { get; set; }

        protected int NextName { get; set; }
        protected int NextGroupName { get; set; }

        /// <summary>
        /// Increments first, so the first call returns "_gen_1"; Compile never resets the counter,
        /// so names keep rising across compiles on the same instance.
        /// </summary>
        protected string GetNextName()
        {
            NextName++;
            return "_gen_" + NextName;
        }

        protected string GetNextGroupName()
        {
            NextGroupName++;
            return "_grp_" + NextGroupName;
        }

        /// <summary>
        /// Adds an index entry for each element with a keyword, titled from the page, then removes
        /// every matching element from the page. The count covers removed elements, not added
        /// entries: three elements, one with a null keyword, give two entries and a return of 3.
        /// </summary>
        protected int ExtractIndexKeywords(XamlPageFile file)
        {
            int n = 0;
            var elementList = file.Root.EnumerateElementsWithXamlStyle("UserControl", "IndexKeyword");
            foreach (var element in elementList)
            {
                var keyword = element.Value;
                if (keyword.IsNull()) continue;

                var conditions = element.GetComputedXamlConditions();
                var url = file.SourceUrl.ToUrl();

                url.Title = GetTitle(file);

                IndexDatabaseFile.AddEntry(keyword, url, conditions);
            }

            // Removal runs over an array copy so that detaching elements does not disturb the
            // enumeration of the matching elements.
            foreach (var element in elementList.ToArray())
            {
                element.Remove();
                n++;
            }

            return n;
        }

        /// <summary>
        /// Falls back to the source file name without extension when the page root has no Title.
        /// </summary>
        public string GetTitle(XamlPageFile file)
        {
            var t = file.Root.GetString("Title");
            if (!t.IsNull()) return t;
            return file.SourceUrl.NameWithoutExtension;
        }

        /// <summary>
        /// Returns true for every file, so the exclusion branches in Compile are never taken.
        /// </summary>
        protected bool IncludeInOutput(IUrl file)
        {
            return true;
        }

        protected bool IncludeInOutput(File file)
        {
            return true;
        }

        /// <summary>
        /// Starts from the subclass's name and appends a counter on collision. If "Intro.xaml" is
        /// taken, it tries "Intro1.xaml" and then "Intro2.xaml" in OutputContentFolder, keeping the
        /// first name's extension but not its folder.
        /// </summary>
        protected IUrl GenerateOutputPath(IUrl source)
        {
            var output = GenerateOutputName(source);

            var n = 1;
            while (Output2SourceFileMap.ContainsKey(output))
            {
                output = OutputContentFolder.AddFile(source.NameWithoutExtension + n++, output.Extension);
            }

            Source2OutputFileMap[source] = output;
            Output2SourceFileMap[output] = source;

            return output;
        }

        /// <summary>
        /// Hook methods default to doing nothing; subclasses override those they need, and Compile
        /// calls them in a fixed order.
        /// </summary>
        protected virtual void FinalizeOutput()
        {
        }

        protected virtual void BeforeTopicProcessed()
        {
        }

        protected virtual void ProcessToc()
        {
        }

        protected virtual void PreprocessImage(IUrl source, IUrl target)
        {
        }

        protected virtual void PreprocessTopic(IUrl source, IUrl target)
        {
        }

        protected virtual void ProcessTopic(IUrl target)
        {
        }

        /// <summary>
        /// Each subclass decides the first-choice output path; GenerateOutputPath handles
        /// collisions.
        /// </summary>
        protected abstract IUrl GenerateOutputName(IUrl source);

        /// <summary>
        /// Fills only values still null, so folders set before Compile are kept. Data and Content
        /// are created under OutputFolder and Images under Content.
        /// </summary>
        protected virtual void InitFolders()
        {
            if (OutputName == null) OutputName = Target.OutputName;

            if (SingleFileOutput)
            {
                if (OutputFolder == null) OutputFolder = Target.TemporaryFolder;
            }
            else
            {
                if (OutputFolder == null) OutputFolder = Target.OutputFolder;
            }

            if (OutputFinalFolder == null) OutputFinalFolder = Target.OutputFolder;
            if (TemporaryFolder == null) TemporaryFolder = Target.TemporaryFolder;

            if (OutputDataFolder == null) OutputDataFolder = OutputFolder.AddFolder("Data");
            if (OutputContentFolder == null) OutputContentFolder = OutputFolder.AddFolder("Content");
            if (OutputImagesFolder == null) OutputImagesFolder = OutputContentFolder.AddFolder("Images");
        }

        /// <summary>
        /// SingleFileOutput must be decided before InitFolders, because it chooses between the
        /// temporary and output folders.
        /// </summary>
        protected virtual void Init()
        {
            if (Target.TargetType.IsSilverlightCompressed() ||
                Target.TargetType == TargetType.XamlHelpCompressed ||
                Target.TargetType == TargetType.CHM ||
                Target.TargetType == TargetType.PDF ||
                Target.TargetType == TargetType.XPS)
            {
                SingleFileOutput = true;
            }

            InitFolders();

            if (OutputTitle == null) OutputTitle = Target.OutputTitle;
            // The title falls back from the explicit value to the target title and then to the
            // output name.
            if (OutputTitle == null) OutputTitle = Target.OutputName;

            if (TargetOutput == null) TargetOutput = Target.OutputFile;

            // The help-system file is named after OutputName with the XamlHelp extension and
            // placed directly in OutputFolder.
            HelpSystemFile = new XamlHelpHelpSystemFile
                                          {
                                              SourceUrl = OutputFolder.AddFile(OutputName, FileExtensions.XamlHelp.DefaultExtension),
                                              DocSetId = Target.DocSetId
                                          };

            if (HelpSystemFile.DocSetId.IsNull())
            {
                // A fresh GUID is generated only when the target has no id, and it is then copied
                // to TargetOutput so both carry the same id.
                HelpSystemFile.DocSetId = Guid.NewGuid().ToString();
            }

            TargetOutput.DocSetId = HelpSystemFile.DocSetId;
            TargetOutput.TargetName = Target.Name;
            HelpSystemFile.DocSetFriendlyName = Target.Name;
            HelpSystemFile.DocSetType = Target.DocSetType;
            HelpSystemFile.SubmissionServer = Target.SubmissionServer;
            HelpSystemFile.ReportRecipients = Target.ReportRecipients;

            var ed = Target.EndDate;
            // The expiration date is applied to both files only when the target has an end date.
            if (ed != null)
            {
                ExecContext.LogStandardLine("Output will expire in {0} days = {1}".Fmt(Target.ExpirationDayCount, ed));
                HelpSystemFile.DocSetExpirationDate = ed;
                TargetOutput.DocSetExpirationDate = ed;
            }

            // The search and index databases live in the Data folder, and their paths are linked
            // from the help-system file.
            SearchDatabaseFile = new XamlHelpSearchDatabaseHelpSystemFile { SourceUrl = OutputDataFolder.AddFile("SearchDatabase.xml") };
            HelpSystemFile.SearchDatabaseLink = SearchDatabaseFile.SourceUrl;
            IndexDatabaseFile = new XamlHelpIndexHelpSystemFile { SourceUrl = OutputDataFolder.AddFile("IndexDatabase.xml") };
            HelpSystemFile.IndexDatabaseLink = IndexDatabaseFile.SourceUrl;
        }
    }
}
