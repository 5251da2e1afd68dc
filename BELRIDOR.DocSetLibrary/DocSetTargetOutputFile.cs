/*
 * Records the result of building one target: the output and final output file lists, the main
 * file, the start, build and publish dates, the publish method, target and link, the doc set id
 * and expiry, and the message, warning and error texts. Cache fills these properties from an XML
 * root tagged "TargetOutput" and resolves stored file URLs against SourceUrl. Uncache clears that
 * root and writes the properties back, with URLs made relative to SourceUrl, so a saved file can
 * be read again from its own location.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public class DocSetTargetOutputFile : DocSetBaseFile
    {
        public IUrlList OutputFiles { get; set; }
        public IUrlList FinalOutputFiles { get; set; }
        public IUrl MainFile { get; set; }
        public string DocSetId { get; set; }
        public DateTime? DocSetExpirationDate { get; set; }
        public string TargetName { get; set; }
        public DateTime? BuildDate { get; set; }
        public DateTime? StartDate { get; set; }
        public string Warnings { get; set; }
        public string Messages { get; set; }
        public string Errors { get; set; }
        public PublishMethod? PublishMethod { get; set; }
        public DateTime? PublishDate { get; set; }
        public string PublishTarget { get; set; }
        public string PublishLink { get; set; }

        public override string RootTag { get { return "TargetOutput"; } }

        public DocSetTargetOutputFile()
        {
            Indent = true;
        }

        /// <summary>
        /// Places the file in the target's temporary folder, named from the target name plus the
        /// default extension for target output files; chaining to this() keeps Indent set.
        /// </summary>
        public DocSetTargetOutputFile(TargetProjectItem t)
            : this()
        {
            SourceUrl = t.TemporaryFolder.AddFile(t.Name.ToFileName(), FileExtensions.RalrarexTargetOutput.DefaultExtension);
        }

        protected override void Cache()
        {
            // The base class reads its own part first; each value below then comes from an
            // attribute, except Messages, Warnings and Errors, which come from child element text.
            base.Cache();
            OutputFiles = Root.GetResolvedUrls("OutputFiles", SourceUrl);
            FinalOutputFiles = Root.GetResolvedUrls("FinalOutputFiles", SourceUrl);
            MainFile = Root.GetResolvedUrl("MainFile", SourceUrl);
            StartDate = Root.GetDateTime("StartDate");
            BuildDate = Root.GetDateTime("BuildDate");
            DocSetId = Root.GetString("DocSetId");
            DocSetExpirationDate = Root.GetDateTime("DocSetExpirationDate");
            TargetName = Root.GetString("TargetName");
            PublishDate = Root.GetDateTime("PublishDate");
            PublishMethod = Root.GetNullableEnum<PublishMethod>("PublishMethod");
            PublishTarget = Root.GetString("PublishTarget");
            PublishLink = Root.GetString("PublishLink");
            Messages = Root.LookupChildValue("Messages");
            Warnings = Root.LookupChildValue("Warnings");
            Errors = Root.LookupChildValue("Errors");

            // Any list that reading left null becomes an empty list, so after Cache both lists can
            // be enumerated or added to without a null check.
            if (OutputFiles == null) OutputFiles = new IUrlList();
            if (FinalOutputFiles == null) FinalOutputFiles = new IUrlList();
        }

        protected override void Uncache()
        {
            base.Uncache();
            // Clearing the root first means nothing read by an earlier Cache survives unless it is
            // written again below.
            Root.RemoveAll();

            // File references are written only when set, relative to SourceUrl, to mirror how
            // Cache resolves them.
            if (OutputFiles != null)
            {
                Root.SetRelativeFileUrls("OutputFiles", OutputFiles, SourceUrl);
            }
            if (FinalOutputFiles != null)
            {
                Root.SetRelativeFileUrls("FinalOutputFiles", FinalOutputFiles, SourceUrl);
            }
            if (MainFile != null)
            {
                Root.SetRelativeFileUrl("MainFile", MainFile, SourceUrl);
            }
            Root.SetAttribute("StartDate", StartDate);
            Root.SetAttribute("BuildDate", BuildDate);
            Root.SetAttribute("PublishDate", PublishDate);
            Root.SetAttribute("PublishMethod", PublishMethod);
            Root.SetAttribute("PublishTarget", PublishTarget);
            Root.SetAttribute("PublishLink", PublishLink);
            Root.SetAttribute("DocSetId", DocSetId);
            Root.SetAttribute("DocSetExpirationDate", DocSetExpirationDate);
            Root.SetAttribute("TargetName", TargetName);
            Root.SetChildValue("Warnings", Warnings);
            Root.SetChildValue("Errors", Errors);
            Root.SetChildValue("Messages", Messages);
        }
    }
}
