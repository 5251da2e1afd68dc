/*
 * Turns the XAML topics of a help target into a Silverlight viewer package. PostprocessTopic runs
 * for each topic: it adds any transition metadata, prefixes relative links with /Content/, saves
 * the file and records its URL and meta element in _mTopics and _mMetaNodes. FinalizeOutput later
 * calls ConvertAllTopics, which reloads each recorded topic, rewrites flow documents and text
 * blocks into Silverlight markup and puts the stored meta element back. It then packs the output
 * into a xap next to an HTML page built from an embedded template. Last,
 * InjectIntoFinalApplication can merge that xap, through XapFile, into another Silverlight
 * application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using System.Xml.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace BELRIDOR.DocSetLibrary
{
    /// <summary>
    /// Overrides the per-topic step and the final step of XamlBasedTargetCompiler; the two private
    /// collections carry data from the first to the second.
    /// </summary>
    public class SilverHelpTargetCompiler : XamlBasedTargetCompiler
    {

        /// <summary>
        /// Everything ConvertAllTopics later needs from a topic is captured here, because
        /// ConvertAllTopics works only from the saved file and the meta element stored under its
        /// URL.
        /// </summary>
        protected override void PostprocessTopic(XamlPageFile file)
        {
            AnimationFactory af = AnimationFactory.TryCreate(file.Root);

            // A transition on the topic itself wins; the target element is consulted only when the
            // topic has none or None and Target.TransitionType is set. If that fallback does not
            // run, af stays null or None and no Transition element is written.
            if (af == null || af.Transition == Transition.None)
            {
                if (Target.TransitionType != null)
                {
                    af = AnimationFactory.TryCreate(Target.Element);
                }
            }

            // Default is excluded as well as None, so only an explicit non-default transition is
            // added to the meta root.
            if (af != null && af.Transition != Transition.None && af.Transition != Transition.Default)
            {
                XElement teN = af.ToElement("Transition");
                file.MetaRoot.Add(teN);
            }

            // Keyed by source URL, so a second call for the same URL replaces the stored element;
            // ConvertAllTopics reinserts it after clearing the document root.
            _mMetaNodes[file.SourceUrl] = file.MetaRoot;

            // Relative Source and NavigateUri values get a /Content/ prefix, so images/a.png
            // becomes /Content/images/a.png; absolute values and missing attributes are left
            // alone.
            foreach (XElement e in file.EnumrateLinkedElements())
            {                
                string s = e.GetString("Source");

                if (s != null)
                {
                    Url u = new Url(s);

                    if (u.IsRelative)
                    {
                        s = "/Content/" + s;
                        e.SetAttribute("Source", s);
                    }                    
                }

                string s1 = e.GetString("NavigateUri");

                if (s1 != null)
                {
                    Url u = new Url(s1);

                    if (u.IsRelative)
                    {
                        s1 = "/Content/" + s1;
                        e.SetAttribute("NavigateUri", s1);
                    }
                }
            }

            // Saved back to its own URL so ConvertAllTopics, which loads from that URL, sees the
            // rewritten links and the added transition.
            file.Save(file.SourceUrl);

            // ConvertAllTopics processes topics in the order they are added here.
            _mTopics.Add(file.SourceUrl);
        }

        /// <summary>
        /// Fix Silverlight to make sure that some of the default attributes are missing
        /// or using different values.
        /// </summary>
        /// <param name="file"></param>
        private int ConvertControls(XmlFile file)
        {
            // Counts the elements whose text child was moved; ComboBox edits are not counted.
            int sc = 0;

            foreach (XElement e in file.Root.Descendants())
            {
                // Only the first child node is tested, so text that follows a leading element
                // stays where it is.
                XNode fn = e.FirstNode;

                // A TextBox whose first child is the text abc loses that text node and gets its
                // Text attribute set to abc.
                if (e.Name.LocalName == "TextBox")
                {
                    if (fn is XText)
                    {
                        fn.Remove();
                        e.SetAttributeValue("Text", ((XText)fn).Value);

                        sc++;
                    }
                }
                else if (e.Name.LocalName == "ComboBox")
                {
                    // Passing null removes any Text attribute from every ComboBox, whether or not
                    // it has child text.
                    e.SetAttributeValue("Text", null);                    
                }
                else if (e.Name.LocalName == "CheckBox" || e.Name.LocalName == "RadioButton" || e.Name.LocalName == "Button")
                {
                    if (fn is XText)
                    {
                        fn.Remove();

                        // For check boxes, radio buttons and buttons the text goes into a new
                        // TextBlock appended to the element rather than into an attribute.
                        var textblock = e.AddElement("TextBlock");

                        textblock.SetAttributeValue("Text", ((XText)fn).Value);

                        sc++;
                    }
                }
                else if (e.Name.LocalName == "ListBoxItem" || e.Name.LocalName == "ComboBoxItem")
                {
                    if (fn is XText)
                    {
                        fn.Remove();

                        e.SetAttributeValue("Content", ((XText)fn).Value);

                        sc++;
                    }
                }


            }

            return sc;
        }

        /// <summary>
        /// Convert a topic from Xaml into Silverlight
        /// </summary>        
        protected void ConvertAllTopics()
        {
            ExecContext.LogStandardLine("Converting topics to Silverlight XAML".Ellipses());

            #pragma warning disable 168

            var ts = _mTopics.ToFileSystemPathStringList();

            #pragma warning restore 168

            // All topics share the Silver subfolder of the temporary folder, created once before
            // the loop.
            IUrl tfU = TemporaryFolder.AddFolder("Silver");

            FileSystem.Default.CreateFolder(tfU);

            foreach (var t in _mTopics)
            {
                ExecContext.LogStandardLine("Converting {0}".Fmt(t.Name).Ellipses());

                XmlFile f = new XmlFile();

                f.Load(t);

                // Checked before conversion, because the FlowDocument loops below replace the
                // FlowDocument elements.
                bool hasFlowDoc = (f.Root.XElement("FlowDocument") != null);

                foreach (XElement e in f.Root.Descendants())
                {
                    var textT = e.GetString("TextTrimming");
                    
                    if (textT != null)
                    {
                        e.SetAttributeValue("TextTrimming", null);
                    }

                    var hypotE = e.GetString("IsHyphenationEnabled");

                    if (hypotE != null)
                    {
                        e.SetAttributeValue("IsHyphenationEnabled", null);
                    }
                }

                // Setters for Panel.Background are renamed to plain Background; other properties
                // are untouched.
                foreach (XElement e in f.Root.XDescendants("Setter"))
                {
                    var prop = e.GetString("Property");

                    if (prop == "Panel.Background")
                    {
                        e.SetAttribute("Property", "Background");
                    }
                }             

                // ToArray snapshots the elements so ReplaceWith does not disturb the enumeration.
                // Reverse visits descendants before their ancestors, so nested elements are
                // replaced before any element containing them is read.
                foreach (XElement e in f.Root.XDescendants("FlowDocumentScrollViewer").ToArray().Reverse())
                {
                    SilverlightConverter x = new SilverlightConverter();

                    XElement fd = e.XElement("FlowDocument");

                    // The inner FlowDocument is loaded as a WPF object so the converter gets both
                    // the source element and the live document.
                    XamlPageFile pf = new XamlPageFile("Page", fd.ToString());

                    FlowDocument d = (FlowDocument)XamlReader.Load(pf.AcquireFlowDocument().CreateReader());

                    // Merging the output resource dictionary makes its resources available to the
                    // loaded document during conversion.
                    if (OutputResourceFile != null) d.Resources.MergedDictionaries.Add(OutputResourceFile.ResourceDictionary);

                    XDocument sld = x.ConvertDocument(e, d, SilverlightConverter.TableSizingType.Star);

                    // The converted content is wrapped in a presentation-namespace ScrollViewer
                    // with horizontal scrolling disabled, automatic vertical scrolling and zero
                    // border, padding and margin, and that viewer replaces the whole
                    // FlowDocumentScrollViewer.
                    XElement fds = new XElement(XName.Get("ScrollViewer", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));

                    fds.SetAttribute("HorizontalScrollBarVisibility", "Disabled");
                    fds.SetAttribute("VerticalScrollBarVisibility", "Auto");

                    fds.SetAttribute("BorderThickness", "0");
                    fds.SetAttribute("Padding", "0");
                    fds.SetAttribute("Margin", "0");

                    fds.Add(sld.Root);

                    e.ReplaceWith(fds);
                }

                // FlowDocuments still present are the ones outside a scroll viewer; they are
                // converted and replaced without a wrapper.
                foreach (XElement e in f.Root.XDescendants("FlowDocument").ToArray().Reverse())
                {
                    SilverlightConverter x = new SilverlightConverter();

                    FlowDocument d = (FlowDocument)XamlReader.Load(e.CreateReader());

                    if (OutputResourceFile != null) d.Resources.MergedDictionaries.Add(OutputResourceFile.ResourceDictionary);

                    XDocument sld = x.ConvertDocument(e, d, SilverlightConverter.TableSizingType.Star);

                    e.ReplaceWith(sld.Root);
                }

                foreach (XElement e in f.Root.XDescendants("TextBlock").ToArray().Reverse())
                {
                    // TextBlocks directly inside a WrapPanel or Border are kept; every other
                    // TextBlock is rebuilt as a one-paragraph FlowDocument and converted.
                    if (e.Parent.Name.LocalName == "WrapPanel" || e.Parent.Name.LocalName == "Border")
                    {
                        // Skip these cases
                    }
                    else
                    {
                        TextBlock text = (TextBlock)XamlReader.Load(e.CreateReader());

                        FlowDocument d = new FlowDocument();

                        if (OutputResourceFile != null) d.Resources.MergedDictionaries.Add(OutputResourceFile.ResourceDictionary);

                        d.PagePadding = new Thickness(0);

                        Paragraph para = new Paragraph();

                        para.Margin = new Thickness(0);

                        d.Blocks.Add(para);

                        // Local dependency property values move from the TextBlock to the
                        // Paragraph, skipping Style, Text, Name and read-only properties; the
                        // content itself comes from the inlines below.
                        foreach (DependencyProperty c in text.GetType().EnumerateLocalDependencyProperties())
                        {
                            if (c.Name == "Style" || c.Name == "Text" || c.Name == "Name" || c.ReadOnly)
                            {
                                continue;
                            }

                            object cv = text.GetValue(c);

                            para.SetValue(c, cv);
                        }

                        foreach (Inline inl in text.Inlines)
                        {
                            // Each inline is cloned because it still belongs to the TextBlock, and
                            // a WPF Inline can have only one parent.
                            para.Inlines.Add(inl.Clone<Inline>());
                        }

                        SilverlightConverter x = new SilverlightConverter();

                        XDocument sld = x.ConvertDocument(e, d, SilverlightConverter.TableSizingType.Star);

                        e.ReplaceWith(sld.Root);
                    }

                }

                foreach (XElement e in f.Root.XDescendants("Style.Resources").ToArray().Reverse())
                {
                    e.Remove();
                }

                // The page root becomes the Border child of the document root, or else a
                // StackPanel child; the steps below use it directly, so every topic needs one of
                // the two.
                XElement root = f.Root.XElement("Border");

                if (root == null)
                {
                    root = f.Root.XElement("StackPanel");
                }

                if (hasFlowDoc == false)
                {
                    root.SetExtendedProperty("DisablePageScrollBars", true);
                }

                // Clearing the old root detaches the chosen element, which is then reloaded as a
                // new document, so anything outside it is dropped.
                f.Document.Root.RemoveAll();

                // The prefixes are declared on the element before it is reloaded, so they become
                // declarations on the new document root.
                root.AssureNamespace("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                root.AssureNamespace("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
                root.AssureNamespace("controlsToolkit", "clr-namespace:System.Windows.Controls;assembly=System.Windows.Controls.Toolkit");
                root.AssureNamespace("toolkit", "http://schemas.microsoft.com/winfx/2006/xaml/presentation/toolkit");

                f.Document = XDocument.Load(root.CreateReader());

                // The ralrarex prefix is declared and marked ignorable, then the meta element
                // stored by PostprocessTopic becomes the first child of the new root.
                f.Root.AssureNamespace("ralrarex", XamlFile.RalrarexNamespace);
                f.Root.AssureIgnorable("ralrarex");

                f.Root.InsertAt(0, _mMetaNodes[t]);

                // Control fix-ups run on the rebuilt document just before it is saved over the
                // topic file.
                ConvertControls(f);

                f.Save();
            }


        }

        /// <summary>
        /// Merges the package built by FinalizeOutput into the application the target links to, and
        /// needs XapFile to be set first. It returns without changes when updating is off, when the
        /// link is null, or, with a warning, when the file is missing.
        /// </summary>
        protected void InjectIntoFinalApplication()
        {
            if (Target.UpdateSilverlightTargetApplication == false)
            {
                return;
            }

            IUrl targetXapU = Target.SilverlightTargetApplicationLink;

            if (targetXapU.IsNull())
            {
                return;
            }

            
            if (targetXapU.DoesFileExist() == false)
            {
                ExecContext.LogWarningLine("The linked Silverlight application {0} does not exist".Fmt(targetXapU.ToFileSystemPath()));

                return;
            }

            ExecContext.LogStandardLine("Adding the help system to specified Silverlight application {0}".Fmt(targetXapU.ToFileSystemPath().Quote()).Ellipses());

            // The patched copy takes the linked application's name. A name equal to OutputName,
            // compared ignoring case, is refused because the htm and xap built here would then be
            // the files FinalizeOutput wrote.
            string n = targetXapU.NameWithoutExtension;

            if (n.EqualsIgnoreCase(Target.OutputName))
            {
                ExecContext.LogWarningLine("The linked Silverlight application {0} has the same name as the target output - can't update the link".Fmt(targetXapU.ToFileSystemPath()));

                return;
            }

            IUrl htmU = OutputFinalFolder.AddFile(n, "htm");
            IUrl xapU = OutputFinalFolder.AddFile(n, "xap");

            // This test page replaces the main file that FinalizeOutput set.
            TargetOutput.MainFile = htmU;

            TargetOutput.FinalOutputFiles.Add(htmU);
            TargetOutput.FinalOutputFiles.Add(xapU);

            ExecContext.LogStandardLine("Creating the test page for patched application".Ellipses());

            IUrl sourceHtmU = new Url("embedded:BELRIDOR.DocSetLibrary/Compiler/Resources/SilverHelpViewer.htm");

            FileSystem.Default.CopyFile(sourceHtmU, htmU);

            FileSystem.Default.SetReadOnly(htmU, false);

            string html = FileSystem.Default.ReadString(htmU);

            html = html.Replace("{{TITLE}}", OutputTitle);
            html = html.Replace("{{XAP}}", xapU.Name);
            html = html.Replace("{{SILVERLIGHT_VERSION}}", "4.0.50401.0");

            FileSystem.Default.WriteUrl(html, htmU);
                        

            ExecContext.LogStandardLine("Updating the linked application".Ellipses());

            using (ZipFile xap = new ZipFile())
            {
                xap.LoadReadOnly(targetXapU);

                using (ZipFile helpSys = new ZipFile())
                {
                    helpSys.LoadReadOnly(XapFile);

                    SilverlightDeploymentFile afd1 = xap.ReadFile<SilverlightDeploymentFile>("AppManifest.xaml");
                    SilverlightDeploymentFile afd2 = helpSys.ReadFile<SilverlightDeploymentFile>("AppManifest.xaml");

                    // The help manifest's parts are appended to the application's manifest, then
                    // the WebApp.SilverHelpViewer part is removed from the merged result.
                    afd1.Append(afd2);

                    afd1.RemovePart("WebApp.SilverHelpViewer");                    

                    using (ZipFile result = new ZipFile())
                    {
                        result.Create(xapU);

                        result.ReferenceFolder = OutputFolder;

                        // Files already in the result are skipped, so the application's files,
                        // added first, win over help package dlls with the same relative path;
                        // only dlls are taken from the help package.
                        foreach (IUrl r in xap.EnumerateRelativeFiles(null, "*"))
                        {
                            if (result.DoesFileExist(r) == false)
                            {
                                result.AddFile(r, xap.GetStream(r));
                            }
                        }

                        foreach (IUrl r in helpSys.EnumerateRelativeFiles(null, "*.dll"))
                        {
                            if (result.DoesFileExist(r) == false)
                            {
                                result.AddFile(r, helpSys.GetStream(r));
                            }
                        }

                        // Here every output file except the help system file is added, without the
                        // SingleFileOutput check used in FinalizeOutput; the help system file goes
                        // in as _XamlHelp.xamlhelp.
                        foreach (IUrl of in OutputFiles)
                        {
                            if (of.Equals(HelpSystemFile.SourceUrl) == false)
                            {
                                result.AddFile(of);
                            }
                        }

                        result.AddFileAs(HelpSystemFile.SourceUrl, "_XamlHelp.xamlhelp");

                        result.AddFile(new Url("AppManifest.xaml"), afd1.SaveToMemory());
                    }                
                }                                
            }

        }

        /// <summary>
        /// Set by FinalizeOutput to the xap it builds; InjectIntoFinalApplication opens it as the
        /// help package.
        /// </summary>
        public IUrl XapFile { get; set; }

        private IUrlList _mTopics = new IUrlList();
        /// <summary>
        /// Holds each topic's meta element, taken before the topic root is replaced and put back
        /// afterwards.
        /// </summary>
        private Dictionary<IUrl, XElement> _mMetaNodes = new Dictionary<IUrl, XElement>();

        protected override void FinalizeOutput()
        {
            base.FinalizeOutput();
           
            // Topics are converted after base finalization and before packaging, so the package is
            // built from the converted files.
            ConvertAllTopics();

            IUrl htmU = OutputFinalFolder.AddFile(OutputName, "htm");
            IUrl xapU = OutputFinalFolder.AddFile(OutputName, "xap");

            IUrl htmU0 = OutputFinalFolder.AddFile("Default", "htm");

            XapFile = xapU;

            TargetOutput.MainFile = htmU;

            TargetOutput.FinalOutputFiles.Add(htmU);
            TargetOutput.FinalOutputFiles.Add(xapU);            

            ExecContext.LogStandardLine("Creating the Silverlight runtime and web page".Ellipses());

            IUrl sourceHtmU = new Url("embedded:BELRIDOR.DocSetLibrary/Compiler/Resources/SilverHelpViewer.htm");

            // The embedded template is copied out, its read-only flag cleared, and its TITLE, XAP
            // and SILVERLIGHT_VERSION placeholders filled in place.
            FileSystem.Default.CopyFile(sourceHtmU, htmU);

            FileSystem.Default.SetReadOnly(htmU, false);

            string html = FileSystem.Default.ReadString(htmU);

            html = html.Replace("{{TITLE}}", OutputTitle);
            html = html.Replace("{{XAP}}", xapU.Name);
            html = html.Replace("{{SILVERLIGHT_VERSION}}", "4.0.50401.0");

            FileSystem.Default.WriteUrl(html, htmU);

            // Default.htm starts as a copy of the main page.
            FileSystem.Default.CopyFile(htmU, htmU0);

            TargetOutput.FinalOutputFiles.Add(htmU0);
            
            IUrl sourceXapU = new Url("embedded:BELRIDOR.DocSetLibrary/Compiler/Resources/SilverHelpViewer.xap");

            FileSystem.Default.CopyFile(sourceXapU, xapU);

            FileSystem.Default.SetReadOnly(xapU, false);

            using (ZipFile zip = new ZipFile())
            {
                zip.Load(xapU);
                zip.ReferenceFolder = OutputFolder;

                // The manifest is mapped into memory first and added back after the other files.
                MemoryStream ms = zip.MapFile(new Url("AppManifest.xaml"));

                // Other output files go into the package only for single-file output; the help
                // system file is always added, renamed to _XamlHelp.xamlhelp.
                if (SingleFileOutput)
                {
                    foreach (IUrl of in OutputFiles)
                    {
                        if (of.Equals(HelpSystemFile.SourceUrl) == false)
                        {
                            zip.AddFile(of);
                        }
                    }
                }

                zip.AddFileAs(HelpSystemFile.SourceUrl, "_XamlHelp.xamlhelp");
                
                zip.AddFile(new Url("AppManifest.xaml"), ms);
            }

            // Mobile targets add Phone.htm, whose HTM placeholder names the main page, and
            // Phone.png. Phone.htm is also copied over Default.htm and becomes the main file.
            if (Extensions_TargetType.IsMobile(Target.TargetType))
            {
                IUrl htmU1 = OutputFinalFolder.AddFile("Phone", "htm");

                IUrl sourceHtmU1 = new Url("embedded:BELRIDOR.DocSetLibrary/Compiler/Resources/Phone.htm");

                FileSystem.Default.CopyFile(sourceHtmU1, htmU1);

                FileSystem.Default.SetReadOnly(htmU1, false);
                
                IUrl pngU = OutputFinalFolder.AddFile("Phone", "png");

                IUrl sourcePngU = new Url("embedded:BELRIDOR.DocSetLibrary/Compiler/Resources/Phone.png");

                FileSystem.Default.CopyFile(sourcePngU, pngU);

                FileSystem.Default.SetReadOnly(pngU, false);

                TargetOutput.FinalOutputFiles.Add(pngU);

                string html1 = FileSystem.Default.ReadString(htmU1);

                html1 = html1.Replace("{{TITLE}}", OutputTitle);
                html1 = html1.Replace("{{HTM}}", htmU.Name);

                FileSystem.Default.WriteUrl(html1, htmU1);

                FileSystem.Default.CopyFile(htmU1, htmU0, DeleteOldAction.KeepExisting, ReadOnlyAction.Reset);

                TargetOutput.FinalOutputFiles.Add(htmU1);

                TargetOutput.MainFile = htmU1;
            }
            
            TargetOutput.Save();

            // Runs last because it reads XapFile and the finished package.
            InjectIntoFinalApplication();

        }
    }
}
