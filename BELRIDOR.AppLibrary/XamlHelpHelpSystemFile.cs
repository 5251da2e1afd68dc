/*
 * Wraps a help-system XML file whose root tag is HelpSystem and exposes its settings as typed
 * properties read from and written to the root element. Link properties resolve their stored value
 * against SourceUrl on read and store a path relative to BaseFolder on write. Companion files
 * (alias, browse sequence, concepts, index, search, TOC) load lazily from those links on first
 * access and are cached. They share this file's HelpSystem and folders. Cache derives the folders
 * and turns a PageTransition child element into DefaultTransition, and Uncache writes that object
 * back as the element.
 */
using System;
using System.Text;
using BELRIDOR.FoundationLibrary;
using System.Xml.Linq;


namespace BELRIDOR.AppLibrary {
    public class XamlHelpHelpSystemFile : HelpSystemFile {

        /// <summary>
        /// These are the root attributes that hold links, returned through LinkAttributes. Each
        /// name matches a link property below.
        /// </summary>
        static String[] smDefaultLinkAttributes = {"SubmitPage", "OnSubmittedPage", "StylesLink", "DefaultTopicLink", "TocLink", "IndexDatabaseLink", "ConceptsDatabaseLink", "BrowseSequenceLink", "SearchDatabaseLink", "AliasFileLink", "GlossaryFileLink"};
        override public String[] LinkAttributes { get { return smDefaultLinkAttributes; } }

        override public String RootTag { get { return "HelpSystem"; } }


        /// <summary>
        /// DefaultTransition lives only in memory between Cache and Uncache, built from and written
        /// back to a PageTransition element. It is separate from the PageTransition property, which
        /// goes through GetNullableEnum and SetEnum.
        /// </summary>
        public AnimationFactory DefaultTransition {
            get;
            set;
        }



        public String DocSetId {
            get { return Root.GetString("DocSetId"); }
            set { Root.SetAttribute("DocSetId", value); }
        }

        public String DocSetFriendlyName {
            get { return Root.GetString("DocSetFriendlyName"); }
            set { Root.SetAttribute("DocSetFriendlyName", value); }
        }

        /// <summary>
        /// The getter returns null when the attribute is absent; otherwise GetDateTime parses the
        /// stored value.
        /// </summary>
        public DateTime? DocSetExpirationDate {
            get { return Root.GetDateTime("DocSetExpirationDate"); }
            set { Root.SetAttribute("DocSetExpirationDate", value); }
        }

        public BELRIDOR.FoundationLibrary.DocSetType DocSetType {
            get { return Root.GetEnum<DocSetType>("DocSetType"); }
            set { Root.SetEnum("DocSetType", value); }

        }

        public PageTransition? PageTransition {
            // The nullable type lets an unset value be told apart from any PageTransition member.
            get { return Root.GetNullableEnum<PageTransition>("PageTransition"); }
            set { Root.SetEnum("PageTransition", value); }
        }

        public bool? EnableBackwardsPageTransition {
            get { return Root.GetNullableBool("EnableBackwardsPageTransition"); }
            set { Root.SetEnum("EnableBackwardsPageTransition", value); }
        }


        public AndroidHelpLayout? AndroidHelpLayout {
            get { return Root.GetNullableEnum<AndroidHelpLayout>("AndroidHelpLayout"); }
            set { Root.SetEnum("AndroidHelpLayout", value); }
        }

        public HelpLayout? HelpLayout {
            get { return Root.GetNullableEnum<HelpLayout>("HelpLayout"); }
            set { Root.SetEnum("HelpLayout", value); }
        }


        public String ReportRecipients {
            get { return Root.GetString("ReportRecipients"); }
            set { Root.SetAttribute("ReportRecipients", value); }
        }

        public String ErrorRecipients {
            get { return Root.GetString("ErrorRecipients"); }
            set { Root.SetAttribute("ErrorRecipients", value); }
        }

        public String FeedbackRecipients {
            get { return Root.GetString("FeedbackRecipients"); }
            set { Root.SetAttribute("FeedbackRecipients", value); }
        }

        public String SubmissionServer {
            get { return Root.GetString("SubmissionServer"); }
            set { Root.SetAttribute("SubmissionServer", value); }
        }

        public String GoogleAnalyticsId {
            get { return Root.GetString("GoogleAnalyticsId"); }
            set { Root.SetAttribute("GoogleAnalyticsId", value); }
        }

        public bool SingleFileOutput {
            // When the attribute is absent the getter reports false.
            get { return Root.GetBool("SingleFileOutput", false); }
            set { Root.SetAttributeValue("SingleFileOutput", value); }
        }

        public IUrl SubmitPage {
            // The link round-trips: it is stored relative to BaseFolder and handed back resolved
            // against SourceUrl, so callers always see a resolved IUrl.
            get { return Root.GetResolvedUrl("SubmitPage", SourceUrl); }
            set { Root.SetAttributeValue("SubmitPage", Url.GetRelative(value, BaseFolder)); }
        }

        public IUrl OnSubmittedPage {
            get { return Root.GetResolvedUrl("OnSubmittedPage", SourceUrl); }
            set { Root.SetAttributeValue("OnSubmittedPage", Url.GetRelative(value, BaseFolder)); }
        }


        public FoundationLibrary.IUrl AliasFileLink {
            get { return Root.GetResolvedUrl("AliasFileLink", SourceUrl); }
            set { Root.SetAttributeValue("AliasFileLink", Url.GetRelative(value, BaseFolder)); }
        }

        /// <summary>
        /// This cache stays null until AliasFile first finds a link and loads the file.
        /// </summary>
        XamlHelpAliasHelpSystemFile mAliasFile;

        public XamlHelpAliasHelpSystemFile AliasFile {
            get {
                // If no link is set the field stays null, and every access checks the link again.
                // Once loaded, later changes to AliasFileLink do not reload the file.
                if (mAliasFile == null) {
                    var url = AliasFileLink;
                    if (url != null) {
                        // HelpSystem and both folders are copied onto the companion before Load,
                        // so it loads with this file's context.
                        mAliasFile = new XamlHelpAliasHelpSystemFile();
                        mAliasFile.HelpSystem = HelpSystem;
                        mAliasFile.RootFolder = RootFolder;
                        mAliasFile.ContentFolder = ContentFolder;
                        mAliasFile.Load(url);
                    }
                }
                return mAliasFile;
            }
        }


        public FoundationLibrary.IUrl BrowseSequenceLink {
            get { return Root.GetResolvedUrl("BrowseSequenceLink", SourceUrl); }
            set { Root.SetAttributeValue("BrowseSequenceLink", Url.GetRelative(value, BaseFolder)); }
        }

        XamlHelpTocHelpSystemFile mBrowseSequenceFile;

        /// <summary>
        /// The browse sequence is read with the same TOC file type as TocFile, from a different
        /// link.
        /// </summary>
        public XamlHelpTocHelpSystemFile BrowseSequenceFile {
            get {
                if (mBrowseSequenceFile == null) {
                    var url = BrowseSequenceLink;
                    if (url != null) {
                        mBrowseSequenceFile = new XamlHelpTocHelpSystemFile();
                        mBrowseSequenceFile.HelpSystem = HelpSystem;
                        mBrowseSequenceFile.RootFolder = RootFolder;
                        mBrowseSequenceFile.ContentFolder = ContentFolder;
                        mBrowseSequenceFile.Load(url);
                    }
                }
                return mBrowseSequenceFile;
            }
        }


        public FoundationLibrary.IUrl ConceptsDatabaseLink {
            get { return Root.GetResolvedUrl("ConceptsDatabaseLink", SourceUrl); }
            set { Root.SetAttributeValue("ConceptsDatabaseLink", Url.GetRelative(value, BaseFolder)); }
        }

        XamlHelpConceptsHelpSystemFile mConceptsFile;

        public XamlHelpConceptsHelpSystemFile ConceptsFile {
            get {
                if (mConceptsFile == null) {
                    // This reads the attribute directly, in the same way as the
                    // ConceptsDatabaseLink getter.
                    var url = Root.GetResolvedUrl("ConceptsDatabaseLink", SourceUrl);
                    if (url != null) {
                        mConceptsFile = new XamlHelpConceptsHelpSystemFile();
                        mConceptsFile.HelpSystem = HelpSystem;
                        mConceptsFile.RootFolder = RootFolder;
                        mConceptsFile.ContentFolder = ContentFolder;
                        mConceptsFile.Load(url);
                    }
                }
                return mConceptsFile;
            }
        }



        public FoundationLibrary.IUrl GlossaryFileLink {
            get { return Root.GetResolvedUrl("GlossaryFileLink", SourceUrl); }
            set { Root.SetAttributeValue("GlossaryFileLink", Url.GetRelative(value, BaseFolder)); }
        }

        public FoundationLibrary.IUrl DefaultTopicLink {
            get { return Root.GetResolvedUrl("DefaultTopicLink", SourceUrl); }
            set { Root.SetAttributeValue("DefaultTopicLink", Url.GetRelative(value, BaseFolder)); }
        }

        public FoundationLibrary.IUrl IndexDatabaseLink {
            get { return Root.GetResolvedUrl("IndexDatabaseLink", SourceUrl); }
            set { Root.SetAttributeValue("IndexDatabaseLink", Url.GetRelative(value, BaseFolder)); }
        }

        XamlHelpIndexHelpSystemFile mIndexFile;

        /// <summary>
        /// This follows the same lazy pattern as AliasFile: it loads once from IndexDatabaseLink
        /// and stays null while no link is set.
        /// </summary>
        public XamlHelpIndexHelpSystemFile IndexFile {
            get {
                if (mIndexFile == null) {
                    var url = IndexDatabaseLink;
                    if (url != null) {
                        mIndexFile = new XamlHelpIndexHelpSystemFile();
                        mIndexFile.HelpSystem = HelpSystem;
                        mIndexFile.RootFolder = RootFolder;
                        mIndexFile.ContentFolder = ContentFolder;
                        mIndexFile.Load(url);
                    }
                }
                return mIndexFile;
            }
        }



        public FoundationLibrary.IUrl SearchDatabaseLink {
            get { return Root.GetResolvedUrl("SearchDatabaseLink", SourceUrl); }
            set { Root.SetAttributeValue("SearchDatabaseLink", Url.GetRelative(value, BaseFolder)); }
        }

        XamlHelpSearchDatabaseHelpSystemFile mSearchDatabaseFile;

        public XamlHelpSearchDatabaseHelpSystemFile SearchDatabaseFile {
            get {
                if (mSearchDatabaseFile == null) {
                    // This resolves SearchDatabaseLink directly from the attribute, with the same
                    // lazy, load-once caching as the other companion files.
                    var url = Root.GetResolvedUrl("SearchDatabaseLink", SourceUrl);
                    if (url != null) {
                        mSearchDatabaseFile = new XamlHelpSearchDatabaseHelpSystemFile();
                        mSearchDatabaseFile.HelpSystem = HelpSystem;
                        mSearchDatabaseFile.RootFolder = RootFolder;
                        mSearchDatabaseFile.ContentFolder = ContentFolder;
                        mSearchDatabaseFile.Load(url);
                    }
                }
                return mSearchDatabaseFile;
            }
        }



        public FoundationLibrary.IUrl StylesLink {
            get { return Root.GetResolvedUrl("StylesLink", SourceUrl); }
            set { Root.SetAttributeValue("StylesLink", Url.GetRelative(value, BaseFolder)); }
        }


        public FoundationLibrary.IUrl TocLink {
            get { return Root.GetResolvedUrl("TocLink", SourceUrl); }
            set { Root.SetAttributeValue("TocLink", Url.GetRelative(value, BaseFolder)); }
        }

        XamlHelpTocHelpSystemFile mTocFile;

        /// <summary>
        /// TocFile is a separate cached instance from BrowseSequenceFile, even though both use
        /// XamlHelpTocHelpSystemFile.
        /// </summary>
        public XamlHelpTocHelpSystemFile TocFile {
            get {
                if (mTocFile == null) {
                    var url = Root.GetResolvedUrl("TocLink", SourceUrl);
                    if (url != null) {
                        mTocFile = new XamlHelpTocHelpSystemFile();
                        mTocFile.HelpSystem = HelpSystem;
                        mTocFile.RootFolder = RootFolder;
                        mTocFile.ContentFolder = ContentFolder;
                        mTocFile.Load(url);
                    }
                }
                return mTocFile;
            }
        }


        public bool EnableAccordionTOC {
            // The accordion flags default to true when the attribute is absent, unlike
            // SingleFileOutput, which defaults to false.
            get { return Root.GetBool("EnableAccordionTOC", true); }
            set { Root.SetAttributeValue("EnableAccordionTOC", value); }
        }

        public bool EnableAccordionIndex {
            get { return Root.GetBool("EnableAccordionIndex", true); }
            set { Root.SetAttributeValue("EnableAccordionIndex", value); }
        }

        public bool EnableAccordionSearch {
            get { return Root.GetBool("EnableAccordionSearch", true); }
            set { Root.SetAttributeValue("EnableAccordionSearch", value); }
        }

        public bool EnableAccordionFavorites {
            get { return Root.GetBool("EnableAccordionFavorites", true); }
            set { Root.SetAttributeValue("EnableAccordionFavorites", value); }
        }

        public String AccordionWidth {
            // The width is kept as a string with no parsing, and the getter gives null when the
            // attribute is absent.
            get { return Root.GetString("AccordionWidth", null); }
            set { Root.SetAttributeValue("AccordionWidth", value); }
        }


        protected override void Cache() {
            // The folders are derived before base.Cache runs, with ContentFolder as the Content
            // subfolder of the folder SourceUrl maps to. Without a SourceUrl, both keep their
            // earlier values.
            if (SourceUrl != null) {
                RootFolder = SourceUrl.ToFolder();
                ContentFolder = RootFolder.AddFolder("Content");
            }
            base.Cache();
            // The element is read after base.Cache. If no PageTransition child exists,
            // DefaultTransition keeps whatever value it already had.
            var e =
            Root.XElement("PageTransition");
            if (e != null) {
                DefaultTransition = new AnimationFactory(e);
            }
        }

        protected override void Uncache() {
            // After base.Uncache, any PageTransition child is removed and rebuilt from
            // DefaultTransition. This path leaves at most one such child, and none when
            // DefaultTransition is null.
            base.Uncache();
            Root.RemoveChild("PageTransition");
            if (DefaultTransition != null) {
                Root.Add(DefaultTransition.ToElement("PageTransition"));
            }
        }


    }
}
