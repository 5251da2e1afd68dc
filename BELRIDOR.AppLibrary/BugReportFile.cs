/*
 * Keeps a bug report as an XML document whose root element is BugReport. Each typed property reads
 * and writes one attribute on that root. Message, Attachments and StoredAttachments are child
 * elements reached through AcquireElement. StoreAttachments embeds file contents as Base64 text,
 * and UnloadAttachments writes them back out as files in a chosen folder. Two static helpers turn
 * an exception and its context into either an XML document or an English plain-text report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Diagnostics;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class BugReportFile : XmlFile
    {
        public enum UploadMethod
        {
            EMail,
            ExceptionServer
        }

        public DateTime? LastUploadDate
        {
            get
            {
                return Root.GetDateTime("UploadDate");
            }
            set
            {
                Root.SetAttribute("UploadDate", value);
            }
        }


        public UploadMethod? LastUploadMethod
        {
            get
            {
                return Root.GetNullableEnum<UploadMethod>("UploadMethod");
            }
            set
            {
                Root.SetAttribute("UploadMethod", value);
            }
        }


        public Boolean IsInTrialMode
        {
            get
            {
                // False is passed as the fallback value used when the attribute is absent.
                return Root.GetBool("IsInTrialMode", false);
            }
            set
            {
                Root.SetAttribute("IsInTrialMode", value);
            }
        }


        public String Recipients
        {
            get
            {
                return Root.GetString("Recipients");
            }
            set
            {
                Root.SetAttribute("Recipients", value);
            }
        }


        public String ApplicationName
        {
            get
            {
                return Root.GetString("ApplicationName");

            }
            set
            {
                Root.SetAttribute("ApplicationName", value);
            }
        }


        public String ApplicationVersion
        {
            get
            {
                return Root.GetString("ApplicationVersion");
            }
            set
            {
                Root.SetAttribute("ApplicationVersion", value);
            }
        }


        public String ApplicationBuild
        {
            get
            {
                return Root.GetString("ApplicationBuild");
            }
            set
            {
                Root.SetAttribute("ApplicationBuild", value);
            }
        }


        public String ApplicationFileVersion
        {
            get
            {
                return Root.GetString("ApplicationFileVersion");
            }
            set
            {
                Root.SetAttribute("ApplicationFileVersion", value);
            }
        }

        public ApplicationArea ApplicationArea
        {
            get
            {
                // The area is stored through SetEnum and read back through GetEnum, so both sides
                // use the same enum encoding.
                return Root.GetEnum<ApplicationArea>("ApplicationArea");

            }
            set
            {
                Root.SetEnum("ApplicationArea", value);
            }
        }

        /// <summary>
        /// Every read goes through AcquireElement on the root with the child name, so callers never
        /// hold a separately built element.
        /// </summary>
        public XElement MessageRoot
        {
            get
            {
                return Root.AcquireElement("Message");
            }
        }

        public XElement AttachmentsRoot
        {
            get
            {
                return Root.AcquireElement("Attachments");
            }
        }

        public XElement StoredAttachmentsRoot
        {
            get
            {
                return Root.AcquireElement("StoredAttachments");
            }
        }
        /// <summary>
        /// This list lives only in memory; no member here writes it to the XML, so file contents
        /// are kept only when StoreAttachments is called.
        /// </summary>
        public ObservableCollection<IUrl> Attachments = new ObservableCollection<IUrl>();
  
        public override string RootTag
        {
            get
            {
                return "BugReport";
            }

        }
        /// <summary>
        /// Passes a null root and null content through to the two-argument constructor.
        /// </summary>
        public BugReportFile()
            : this(null, null)
        {

        }

        public BugReportFile(XDocument doc)
            : base(doc)
        { }

        public BugReportFile(string root)
            : this(root, null)
        { }



        /// <summary>
        /// The formatting flags are set only on this path and the paths that chain to it; a report
        /// built from an existing XDocument keeps the base class settings.
        /// </summary>
        public BugReportFile(string root, string content)
            : base(root, content)
        {
            NewLineOnAttributes = true;
            Indent = true;
        }

        protected override void Cache()
        {
            base.Cache();
        }

        protected override void Uncache()
        {
            base.Uncache();
        }


        /// <summary>
        /// Existing AttachmentFile entries are cleared first, so each call replaces the stored set
        /// rather than adding to it. Each url becomes one element with a Source attribute, and the
        /// whole file is read into memory and Base64-encoded; for example, a 3-byte file becomes 4
        /// characters.
        /// </summary>
        public void StoreAttachments(IEnumerable<IUrl> urls)
        {
            StoredAttachmentsRoot.RemoveNodes();

            foreach (IUrl url in urls)
            {
                var x = StoredAttachmentsRoot.AddElement("AttachmentFile");
                x.SetAttribute("Source", url);
                x.Value = Convert.ToBase64String(FileSystem.Default.ReadBytes(url));

            }
        }

        /// <summary>
        /// Reverses StoreAttachments: each entry's Source is resolved against this report's
        /// SourceUrl, only its Name is kept, and the decoded bytes are written into the folder. The
        /// returned list holds the written urls in document order.
        /// </summary>
        public IUrlList UnloadAttachments(IUrl folder)
        {
            var result = new IUrlList();
            foreach (XElement item in StoredAttachmentsRoot.XElements("AttachmentFile"))
            {
                var source = item.GetResolvedUrl("Source", SourceUrl);

                var dest = folder.AddFile(source.Name);
                // The target is passed through GenerateUniqueUrl before writing, and the url that
                // comes back is the one written and returned.
                dest = FileSystem.Default.GenerateUniqueUrl(dest);

                FileSystem.Default.WriteUrl(new System.IO.MemoryStream(Convert.FromBase64String(item.Value)), dest);

                result.Add(dest);
            }

            return result;
        }

        /// <summary>
        /// Builds the nested Exception element tree with SaveException, then adds the failing
        /// action, the url, application identity, trial state and system details as attributes on
        /// its top element.
        /// </summary>
        public static XDocument GetExceptionDocument(Exception ex, string action, IUrl badurl, string message)
        {


            XElement root = SaveException(ex);
            root.SetAttribute("BadAction", action);
            root.SetAttribute("BadUrl", badurl);

            root.SetAttribute("Application", GlobalVariables.ProgramTitle);
            root.SetAttribute("Version", GlobalVariables.ProgramVersion);
            root.SetAttribute("Build", Application.Current.GetBuild());

            if (HelpSystem.Current != null && HelpSystem.Current != null)
                root.SetAttribute("Recipients", HelpSystem.Current.ErrorRecipients);

            root.SetAttribute("ProductCode", CustomApplication.CheckForUpdatesProductCode);
            root.SetAttribute("TrialMode", GlobalVariables.IsInTrialMode);

            // Copy System Info
            root.SetAttribute("OS", Environment.OSVersion.ToString());
            // ProcessorCount and the CLR version are read inside empty catch blocks, so a failed
            // read leaves that attribute out instead of stopping the report.
            try
            {
                root.SetAttribute("ProcessorCount", Environment.ProcessorCount);

            }
            catch (Exception) { }
            try
            {
                root.SetAttribute("CLR", Environment.Version.ToString());

            }
            catch (Exception) { }


            XDocument exceptionDocument = new XDocument(root);
            return exceptionDocument;
        }

        /// <summary>
        /// The text lists application and environment details, then the exception's type, message
        /// and stack trace. Each inner exception is indented one level deeper than the one before
        /// it. For example, an exception with two nested inners writes the first inner at Indent(1)
        /// and the second at Indent(2).
        /// </summary>
        public static string GetErrorReport(Exception ex, string action, IUrl badurl)
        {
            // Construct a report in English because it is assumed that exceptions can only emerge from raw programmers work.
            // Thus there is no point in localizing it.

            StringBuilder report = new StringBuilder();


            report.AppendLine("ERROR REPORT");
            report.AppendLine("Application: {0}".Fmt(GlobalVariables.ProgramTitle));
            report.AppendLine("Version: {0}".Fmt(GlobalVariables.ProgramVersion));
            report.AppendLine("Build: {0}".Fmt(Application.Current.GetBuild()));
            report.AppendLine("Product Code: {0}".Fmt(CustomApplication.CheckForUpdatesProductCode));
            report.AppendLine("OS Version: {0}".Fmt(Environment.OSVersion));
            report.AppendLine("CLR Version: {0}".Fmt(Environment.Version));
            report.AppendLine("ProcessorCount: {0}".Fmt(Environment.ProcessorCount));
            report.AppendLine("Trial Mode: {0}".Fmt(GlobalVariables.IsInTrialMode));
            report.AppendLine("Bad Action: {0}".Fmt(action));
            report.AppendLine("Bad Url: {0}".Fmt(badurl));

                report.AppendLine("Error Type: {0}".Fmt(ex.GetType()));
                report.AppendLine("Error Message: {0}".Fmt(ex.Message));
                report.AppendLine("Stack Trace".Colon());
                report.AppendLine(ex.StackTrace);

                var iex = ex.InnerException;
                // z tracks nesting depth and starts at 1, so the first inner exception is already
                // indented below the outer one.
                int z = 1;
                while (iex != null)
                {
                    report.AppendLine("Inner Error: {0}".Fmt(iex.GetType().ToString()).Colon().Indent(z));
                    report.AppendLine("Inner Message: {0}".Fmt(iex.Message).Indent(z));
                    report.AppendLine("Inner Stack: {0}".Fmt(iex.StackTrace).Indent(z));
                    iex = iex.InnerException;
                    z++;
                }


            return report.ToString();
        }


        /// <summary>
        /// Recurses on InnerException, nesting each inner exception as a child Exception element of
        /// its parent. For example, A wrapping B wrapping C yields Exception(A) &gt; Exception(B)
        /// &gt; Exception(C), each with its own Message and StackTrace children.
        /// </summary>
        static XElement SaveException(System.Exception e)
        {
            XElement eroot = new XElement("Exception");

            eroot.SetAttribute("ExceptionType", e.GetType().ToString());

            var emessage = eroot.AcquireElement("Message");
            emessage.Value = e.Message;

            var etrace = eroot.AcquireElement("StackTrace");
            etrace.Value = e.StackTrace;


            if (e.InnerException != null)
                eroot.Add(SaveException(e.InnerException));

            return eroot;

        }
    }


}
