/*
 * Maps file extensions to display type names and MIME types, and keeps the extension lists for
 * many formats as nested classes with static properties. Most nested classes expose a joined
 * Extensions string and a Type label. LookupFileType checks PresetFileTypes, then CachedFileTypes,
 * then finds the nested class that lists the extension by reflecting on those property names, and
 * caches what it finds. Several lists are built from other classes through ExtensionList.Append.
 * The Branded and Analytics classes choose a member by Branding.Name on every read, so their
 * values follow the current brand. Image and Binary lists can be replaced through setters, and
 * LookupMimeType maps an extension to a MIME string through an ordered chain of checks against a
 * few of these lists.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Holds only static state and nested classes, and cannot be created directly. LookupFileType
    /// finds formats by scanning its public nested types, so any nested class with public static
    /// Extensions and Type properties takes part in the lookup.
    /// </summary>
    public abstract class FileExtensions
    {
        /// <summary>
        /// Checked first by LookupFileType, so entries here win over both the cache and the
        /// reflection scan. The dictionary uses the default string comparer, so keys match
        /// case-sensitively: an entry for "PDF" does not answer "pdf".
        /// </summary>
        public static Dictionary<string, string> PresetFileTypes { get; set; }
        /// <summary>
        /// Filled by LookupFileType with each extension it resolves by reflection, so later lookups
        /// skip the scan. Misses are not stored, so an unknown extension repeats the full scan
        /// every time. Stored entries are not refreshed when a branded list, a company label or an
        /// Image/Binary override changes.
        /// </summary>
        public static Dictionary<string, string> CachedFileTypes { get; set; }

        /// <summary>
        /// Outer default open mode. Xaml, Html, Text and Xps declare their own OpenForViewing,
        /// which hides this one inside those classes.
        /// </summary>
        public static string OpenForViewing { get { return "view"; } }

        /// <summary>
        /// Creates both dictionaries before any static member is used, so lookups find them ready
        /// unless a caller replaces them through the public setters.
        /// </summary>
        static FileExtensions()
        {
            PresetFileTypes = new Dictionary<string, string>();
            CachedFileTypes = new Dictionary<string, string>();
        }

        /// <summary>
        /// to be used for ExtensionList consolidation
        /// </summary>
        public static string Concat(params string[] extLists)
        {
            // Accumulator for the merged result; each input is parsed into its own ExtensionList
            // and merged here through AddUniqueNoCase.
            var theseExts = new ExtensionList();

            foreach (var extList in extLists)
            {
                // Each argument is parsed on its own, so every argument may itself be a joined
                // list such as Xaml.Extensions or Zip.Extensions.
                var extList2 = new ExtensionList(extList);
                theseExts.AddUniqueNoCase(extList2);
            }

            // With no arguments this is the text of an empty ExtensionList.
            return theseExts.ToString();
        }

        /// <summary>
        /// be mindful of performance impact
        /// </summary>
        public static string LookupFileType(IUrl url)
        {
            // Delegates on the url's Extension, so the same preset, cache and reflection order
            // applies as for a plain string.
            return LookupFileType(url.Extension);
        }

        /// <summary>
        /// be mindful of performance impact
        /// </summary>
        /// <param name="ext"></param>
        public static string LookupFileType(string ext)
        {
            // Left null on a miss. TryGetValue also resets it to null when it fails, so the final
            // return gives null for an unknown extension.
            var type = (string)null;

            // Preset entries are consulted before the cache so callers can pin a type name
            // regardless of what the nested classes report.
            if (PresetFileTypes.TryGetValue(ext, out type))
            {
                return type;
            }

            if (CachedFileTypes.TryGetValue(ext, out type))
            {
                return type;
            }

            // This is a fairly strict match by intention, that is, if the extension doesn't
            // match an extension precisely then it won't count as a match with the current algorithm.
            var isEvaluate = false;

            // Two passes: i = 2 is the strict pass that skips any class declaring GenericType
            // (Xaml, Zip and Binary), and i = 1 scans every class. A specific class can therefore
            // claim an extension before a broad list that also contains it. Example: "xps" is
            // listed in Xps, Zip and Binary; the first pass skips Zip and Binary and returns "XPS
            // Document". "xaml" appears only in Xaml, so the first pass finds nothing and the
            // second returns "XAML Document".
            for (var i = 2; i > 0; i--)
            {
                isEvaluate = i == 1;
                // Nested types are read again on every uncached call. When two classes in the same
                // pass both list an extension, such as Image and Png for "png" or Html and
                // HtmlLike for "htm", the answer is whichever GetNestedTypes yields first, and
                // reflection does not promise an order.
                foreach (var nestedType in typeof(FileExtensions).GetNestedTypes(BindingFlags.Public | BindingFlags.Static))
                {
                    var props = nestedType.GetProperties(BindingFlags.Public | BindingFlags.Static);
                    if (!isEvaluate)
                    {
                        // Only the presence of GenericType matters here, not its value. Adding the
                        // property to a class moves it to the second pass.
                        var gtProp = nestedType.GetProperty("GenericType");
                        if (gtProp != null) continue;
                    }

                    // The lookup depends on these exact property names. A class without
                    // Extensions, such as RoboHelp, is never returned.
                    var exProp = nestedType.GetProperty("Extensions");
                    var tProp = nestedType.GetProperty("Type");
                    if (exProp != null)
                    {
                        // Static property, so the target argument is ignored. Branded classes
                        // compute this string from Branding.Name at the moment of the call.
                        var extsJoined = (string)exProp.GetValue(nestedType, null);
                        if (extsJoined != null)
                        {
                            var exList = new ExtensionList(extsJoined);
                            if (exList.ContainsExtension(ext))
                            {
                                type = (string)tProp.GetValue(nestedType, null);
                                // Cached under the extension exactly as passed, so a request with
                                // different casing misses the cache and scans again.
                                CachedFileTypes[ext] = type;
                                return type;
                            }
                        }
                    }
                }
            }

            // Only reached after both passes miss; type is still null here.
            return type;
        }

        /// <summary>
        /// Maps an extension to a MIME string by testing lists in a fixed order and taking the
        /// first hit. If none match, it builds "application/" plus the extension: "zip" gives
        /// "application/zip", and "txt", which only Text lists, gives "application/txt".
        /// </summary>
        public static string LookupMimeType(string ext)
        {
            // Seed value; every branch below replaces it.
            var r = "image/{0}".Fmt(ext);

            // Order matters where lists overlap: HtmlLike is tested first, so "aspx" yields
            // "text/html". Example "png": it is not in HtmlLike, it is found in Image and gives
            // "image/png". Example "xps": it fails the HtmlLike, Image and PowerPoint tests and
            // then matches Xps. The Image test reads Image.Extensions, so it follows any override
            // set through that setter.
            if (FileExtensions.HtmlLike.Extensions.Contains(ext))
                r = "text/html";
            else if (FileExtensions.Image.Extensions.Contains(ext))
                r = "image/{0}".Fmt(ext);
            else if (FileExtensions.MsOfficePowerPoint.Extensions.Contains(ext))
                r = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
            else if (FileExtensions.Xps.Extensions.Contains(ext))
                r = "application/vnd.ms-xpsdocument";
            else if (FileExtensions.AdobePdf.Extensions.Contains(ext))
                r = "application/pdf";
            else if (FileExtensions.MsOfficeWord.Extensions.Contains(ext))
                r = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
            else if (FileExtensions.MsOfficeExcel.Extensions.Contains(ext))
                r = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            else
                r = "application/{0}".Fmt(ext);

            return r;
        }

        /// <summary>
        /// DefaultExtension and Extensions hold the same single value.
        /// RalrarexBrandedProjectTemplate selects this class when Branding.Name is Brand.Twister.
        /// Zip also lists this extension, but the first lookup pass reaches this class and skips
        /// Zip.
        /// </summary>
        public class RalrarexTwisterProjectTemplate
        {
            public static string DefaultExtension { get { return "bsstwistt"; } }
            public static string Extensions { get { return "bsstwistt"; } }
            public static string Type { get { return "Twister Project Template"; } }
        }

        /// <summary>
        /// Used by RalrarexBrandedProjectTemplate both for Brand.XamlHelpStudio and as the fallback
        /// for any unmatched brand. Its extension is also merged into Zip.Extensions.
        /// </summary>
        public class RalrarexXamlHelpProjectTemplate
        {
            public static string DefaultExtension { get { return "bssxhlpt"; } }
            public static string Extensions { get { return "bssxhlpt"; } }
            public static string Type { get { return "XamlHelp Project Template"; } }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProjectTemplate for SurveyStudio. The separate
        /// RalrarexSurveyTemplate class, with its longer extension, is not the one the branded
        /// template uses.
        /// </summary>
        public class RalrarexSurveyProjectTemplate
        {
            public static string DefaultExtension { get { return "bsssurveyt"; } }
            public static string Extensions { get { return "bsssurveyt"; } }
            public static string Type { get { return "Survey Project Template"; } }
        }

        /// <summary>
        /// Reachable only through LookupFileType's reflection scan or by direct reference; nothing
        /// else in this class composes it.
        /// </summary>
        public class RalrarexLicenseKey
        {
            public static string DefaultExtension { get { return "bsskey"; } }
            public static string Extensions { get { return "bsskey"; } }
            public static string Type { get { return "License Key"; } }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProjectExchange when the brand is QuizStudio.
        /// </summary>
        public class RalrarexQuizProjectExchange
        {
            public static string DefaultExtension { get { return "bssquizx"; } }
            public static string Extensions { get { return "bssquizx"; } }
            public static string Type { get { return "Quiz Project Exchange"; } }
        }

        public class RalrarexDistributionList
        {
            public static string DefaultExtension { get { return "bssdlist"; } }
            public static string Extensions { get { return "bssdlist"; } }
            public static string Type { get { return "Distribution List"; } }
        }

        /// <summary>
        /// Each property checks Branding.Name on every read in the same order (Twister,
        /// XamlHelpStudio, SurveyStudio, QuizStudio, BallotStudio) and falls back to the XamlHelp
        /// template, so all three properties point at the same underlying class. Under QuizStudio,
        /// DefaultExtension and Extensions give "bssquizt" and Type gives "Quiz Project Template".
        /// In a lookup it competes in the first pass with the specific class that lists the same
        /// extension, but both give the same Type, so the result is the same either way.
        /// </summary>
        public class RalrarexBrandedProjectTemplate
        {
            public static string DefaultExtension
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProjectTemplate.DefaultExtension; }
                    if (Branding.Name == Brand.XamlHelpStudio) { return RalrarexXamlHelpProjectTemplate.DefaultExtension; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProjectTemplate.DefaultExtension; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProjectTemplate.DefaultExtension; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProjectTemplate.DefaultExtension; }
                    return RalrarexXamlHelpProjectTemplate.DefaultExtension;
                }
            }

            public static string Extensions
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProjectTemplate.Extensions; }
                    if (Branding.Name == Brand.XamlHelpStudio) { return RalrarexXamlHelpProjectTemplate.Extensions; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProjectTemplate.Extensions; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProjectTemplate.Extensions; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProjectTemplate.Extensions; }
                    return RalrarexXamlHelpProjectTemplate.Extensions;
                }
            }

            public static string Type
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProjectTemplate.Type; }
                    if (Branding.Name == Brand.XamlHelpStudio) { return RalrarexXamlHelpProjectTemplate.Type; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProjectTemplate.Type; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProjectTemplate.Type; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProjectTemplate.Type; }
                    return RalrarexXamlHelpProjectTemplate.Type;
                }
            }

            /// <summary>
            /// Builds a "Templates" folder url under Url.UserDocumentsApplicationPath fresh on each
            /// read.
            /// </summary>
            public static IUrl DefaultFolder { get { return Url.UserDocumentsApplicationPath.AddFolder("Templates"); } }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProject for QuizStudio and included in its AllExtensions.
        /// </summary>
        public class RalrarexQuizProject
        {
            public static string DefaultExtension { get { return "bssquiz"; } }
            public static string Extensions { get { return "bssquiz"; } }
            public static string Type { get { return "Quiz Project"; } }
        }

        /// <summary>
        /// Type formats GlobalVariables.Company into the label on each read, so the text follows
        /// that value, though LookupFileType caches the label as it stood at the first hit.
        /// </summary>
        public class RalrarexHelpStatsServer
        {
            public static string DefaultExtension { get { return "wa-hs-report"; } }
            public static string Extensions { get { return "wa-hs-report"; } }
            public static string Type { get { return "{0} HelpStats Report".Fmt(GlobalVariables.Company); } }
        }

        /// <summary>
        /// Selected by RalrarexAnalyticsQuery when the brand is HelpStats; the Type label is built
        /// from GlobalVariables.Company like the report class above.
        /// </summary>
        public class RalrarexHelpStatsQuery
        {
            public static string DefaultExtension { get { return "wa-hs-query"; } }
            public static string Extensions { get { return "wa-hs-query"; } }
            public static string Type { get { return "{0} HelpStats Google Query".Fmt(GlobalVariables.Company); } }
        }

        public class RalrarexGAStudioQuery
        {
            public static string DefaultExtension { get { return "wa-gs-query"; } }
            public static string Extensions { get { return "wa-gs-query"; } }
            public static string Type { get { return "{0} GAStudio Google Query".Fmt(GlobalVariables.Company); } }
        }

        /// <summary>
        /// Extensions joins plain xaml with the topic, snippet and resource extensions, so any of
        /// those four counts as XAML. Because the class declares GenericType, it sits in
        /// LookupFileType's second pass, so "xamldoc" resolves to "Topic" through RalrarexTopic
        /// rather than to "XAML Document".
        /// </summary>
        public class Xaml
        {
            public static string DefaultExtension { get { return "xaml"; } }

            public static string Extensions
            {
                get
                {
                    // Built on each read from the other classes, so changes to their lists flow
                    // through here and into anything that uses Xaml.Extensions.
                    return ExtensionList.Append(DefaultExtension,
                        FileExtensions.RalrarexTopic.Extensions,
                        FileExtensions.RalrarexSnippet.Extensions,
                        FileExtensions.RalrarexResource.Extensions);
                }
            }

            /// <summary>
            /// Returns a new FileExtensionInfo on every read, pairing the combined list with the
            /// edit open mode and label. InfoForViewing does the same with the viewing values, and
            /// Xaml.OpenForViewing there is the nested "xaml-view", not the outer "view".
            /// </summary>
            public static FileExtensionInfo InfoForEdit
            {
                get
                {
                    return new FileExtensionInfo
                    {
                        ExtensionList = Xaml.Extensions,
                        OpenAs = Xaml.OpenForEdit,
                        Type = Xaml.TypeForEdit,
                    };
                }
            }

            public static FileExtensionInfo InfoForViewing
            {
                get
                {
                    return new FileExtensionInfo
                    {
                        ExtensionList = Xaml.Extensions,
                        OpenAs = Xaml.OpenForViewing,
                        Type = Xaml.TypeForViewing,
                    };
                }
            }

            public static string OpenForEdit { get { return "xaml-edit"; } }
            public static string OpenForViewing { get { return "xaml-view"; } }

            public static string Type { get { return "XAML Document"; } }
            /// <summary>
            /// Its value equals Type; LookupFileType only checks that the property exists.
            /// </summary>
            public static string GenericType { get { return Type; } }
            public static string TypeForEdit { get { return "XAML Document (editable)"; } }
            /// <summary>
            /// The viewing label reuses Type, while editing has its own label.
            /// </summary>
            public static string TypeForViewing { get { return Type; } }
        }

        /// <summary>
        /// Treated as a container format: its list overlaps many specific classes, and its
        /// GenericType keeps it in the second pass so those classes answer first. For "epub", which
        /// only Zip and Binary list and both are generic, the second pass returns whichever of the
        /// two reflection yields first.
        /// </summary>
        public class Zip
        {
            public static string DefaultExtension { get { return "zip"; } }

            public static string Extensions
            {
                get
                {
                    // Merges the literal zip-family names with the help, analytics archive,
                    // exchange and template extensions, read fresh from those classes on each
                    // call.
                    return ExtensionList.Append(
                        "zip;xps;epub;xap;jar",
                        FileExtensions.XamlCompressedHelp.Extensions,
                        FileExtensions.AndroidHelp.Extensions,
                        FileExtensions.RalrarexAnalyticsArchive.Extensions,
                        FileExtensions.RalrarexTwisterProjectExchange.Extensions,
                        FileExtensions.RalrarexTwisterProjectTemplate.Extensions,
                        FileExtensions.RalrarexXamlHelpProjectTemplate.Extensions,
                        FileExtensions.RalrarexXamlHelpProjectExchange.Extensions);
                }
            }

            public static string Type { get { return "ZIP Archive"; } }
            public static string GenericType { get { return Type; } }
        }

        /// <summary>
        /// "xap" also appears in Zip's literal list, but this class is found in the first pass and
        /// answers "Silverlight Application"; JavaArchive does the same for "jar".
        /// </summary>
        public class Silverlight
        {
            public static string DefaultExtension { get { return "xap"; } }
            public static string Extensions { get { return "xap"; } }
            public static string Type { get { return "Silverlight Application"; } }
        }
        
        public class JavaArchive
        {
            public static string DefaultExtension { get { return "jar"; } }
            public static string Extensions { get { return "jar"; } }
            public static string Type { get { return "Java Code Library"; } }
        }

        /// <summary>
        /// "apk" is not in Zip's list, so this is the only class that answers for it.
        /// </summary>
        public class AndroidApp
        {
            public static string DefaultExtension { get { return "apk"; } }
            public static string Extensions { get { return "apk"; } }
            public static string Type { get { return "Android Application"; } }
        }

        /// <summary>
        /// Html's list is a subset of HtmlLike's, and both are first-pass classes, so "htm" may
        /// come back as either "Web Page" or "Web/Server Page".
        /// </summary>
        public class Html
        {
            public static string DefaultExtension { get { return "htm"; } }
            public static string Extensions { get { return "htm;html;xhtm;xhtml"; } }
            public static string OpenForEdit { get { return "html-edit"; } }
            public static string OpenForViewing { get { return "html-view"; } }
            public static string Type { get { return "Web Page"; } }
        }

        /// <summary>
        /// Adds server-page extensions to the plain HTML ones. LookupMimeType tests this list first
        /// and maps all seven to "text/html".
        /// </summary>
        public class HtmlLike
        {
            public static string DefaultExtension { get { return "htm"; } }
            public static string Extensions { get { return "htm;html;xhtm;xhtml;asp;aspx;jsp"; } }
            public static string Type { get { return "Web/Server Page"; } }
        }

        /// <summary>
        /// Lists source, project, log and markup extensions. asp, aspx and jsp are shared with
        /// HtmlLike. LookupMimeType does not consult this list.
        /// </summary>
        public class Text
        {
            public static string DefaultExtension { get { return "txt"; } }
            public static string Extensions { get { return "txt;text;h;cs;cpp;m;log;csproj;vdproj;xml;js;asp;aspx;jsp"; } }
            public static string OpenForEdit { get { return "text-edit"; } }
            public static string OpenForViewing { get { return "text-view"; } }
            public static string Type { get { return "Text Document"; } }
        }

        /// <summary>
        /// Declares only a viewing open mode, no edit mode. LookupMimeType maps its extension to
        /// the XPS MIME type.
        /// </summary>
        public class Xps
        {
            public static string DefaultExtension { get { return "xps"; } }
            public static string Extensions { get { return "xps"; } }
            public static string OpenForViewing { get { return "xps-view"; } }
            public static string Type { get { return "XPS Document"; } }
        }

        /// <summary>
        /// Has no DefaultExtension; Extensions and Type are all that LookupFileType reads.
        /// </summary>
        public class DotNetHelp
        {
            public static string Extensions { get { return "mchelp"; } }
            public static string Type { get { return "MadCap DotNet Help"; } }
        }

        /// <summary>
        /// Extensions is the compressed "xamlhelpz" list followed by "xamlhelp". "xamlhelpz" is
        /// also in XamlCompressedHelp, and both are first-pass classes, so it may come back as
        /// "Xaml Help" or "Compressed Xaml Help".
        /// </summary>
        public class XamlHelp
        {
            public static string DefaultExtension { get { return "xamlhelp"; } }

            public static string Extensions
            {
                get
                {
                    return ExtensionList.Append(
                        FileExtensions.XamlCompressedHelp.Extensions,
                        DefaultExtension);
                }
            }

            public static string Type { get { return "Xaml Help"; } }
        }

        public class XamlCompressedHelp
        {
            public static string DefaultExtension { get { return "xamlhelpz"; } }
            public static string Extensions { get { return "xamlhelpz"; } }
            public static string Type { get { return "Compressed Xaml Help"; } }
        }

        public class AndroidHelp
        {
            public static string DefaultExtension { get { return "androidhelpz"; } }
            public static string Extensions { get { return "androidhelpz"; } }
            public static string Type { get { return "Android Help"; } }
        }

        /// <summary>
        /// ProjectFile is a full file name, not an extension. With no Extensions property,
        /// LookupFileType never returns this Type.
        /// </summary>
        public class RoboHelp
        {
            public static string ProjectFile { get { return "whproj.xml"; } }
            public static string Type { get { return "Adobe RoboHelp Project"; } }
        }

        /// <summary>
        /// Two static backing fields, null by default and shared by every caller. Each getter
        /// returns its field when set and otherwise a built-in list; assigning null restores the
        /// built-in list.
        /// </summary>
        public class Image
        {
            static string _smImageExtensions;
            static string _smImageWebExtensions;

            public static string DefaultExtension { get { return "png"; } }
            /// <summary>
            /// Derived from Extensions on each read, so it follows any override.
            /// </summary>
            public static string Patterns { get { return ExtensionList.ToPatternList(Image.Extensions); } }

            /// <summary>
            /// A narrower default than Extensions, limited to gif, png and jpg.
            /// </summary>
            public static string WebExtensions
            {
                get
                {
                    if (_smImageWebExtensions != null) return _smImageWebExtensions;
                    return "gif;png;jpg";
                }
                set { _smImageWebExtensions = value; }
            }
            /// <summary>
            /// Also read by LookupMimeType and by the Png overlap in LookupFileType, so an override
            /// changes both lookups.
            /// </summary>
            public static string Extensions
            {
                get
                {
                    if (_smImageExtensions != null) return _smImageExtensions;
                    return "gif;png;jpg;jpeg;hdp;jpe;jfif;bmp;tif;tiff;dib";
                }
                set { _smImageExtensions = value; }
            }
            public static string Type { get { return "Image"; } }
        }

        /// <summary>
        /// Generic catch-all whose GenericType keeps it in LookupFileType's second pass behind
        /// every specific class. DefaultExtension is "png".
        /// </summary>
        public class Binary
        {
            static string _smBinaryExtensions;

            public static string DefaultExtension { get { return "png"; } }
            public static string Patterns { get { return ExtensionList.ToPatternList(Binary.Extensions); } }

            public static string Extensions
            {
                get
                {
                    if (_smBinaryExtensions != null) return _smBinaryExtensions;
                    // The default is Zip's combined list plus executable, document, image and
                    // media extensions, so it contains every Zip extension. An override set below
                    // replaces the whole list, Zip part included.
                    return ExtensionList.Append(Zip.Extensions,
                        "drv;sys;dmp;prx;bin;pdf;xps;suo;exe;dll;jpg;jpeg;tif;tiff;bmp;png;bmp;swfd;swf;avi;mv;mpeg;mpe;");
                }
                set { _smBinaryExtensions = value; }
            }
            public static string Type { get { return "Binary"; } }
            public static string GenericType { get { return Type; } }
        }

        /// <summary>
        /// Single-extension class found by the first lookup pass.
        /// </summary>
        public class Chm
        {
            public static string DefaultExtension { get { return "chm"; } }
            public static string Extensions { get { return "chm"; } }
            public static string Type { get { return "Microsoft HTML Help"; } }
        }

        /// <summary>
        /// "png" is also in Image's default list; both are first-pass classes.
        /// </summary>
        public class Png
        {
            public static string DefaultExtension { get { return "png"; } }
            public static string Extensions { get { return "png"; } }
            public static string Type { get { return "Portable Networks Graphics"; } }
        }

        public class RalrarexSurveyProject
        {
            public static string DefaultExtension { get { return "bsssurvey"; } }
            public static string Extensions { get { return "bsssurvey"; } }
            public static string Type { get { return "Survey Project"; } }
        }

        /// <summary>
        /// Extends the single-extension pattern with a default folder and a helper that names a new
        /// report file.
        /// </summary>
        public class RalrarexBugReport
        {
            public static string DefaultExtension { get { return "bssbug"; } }
            public static string Extensions { get { return "bssbug"; } }
            public static string Type { get { return "Bug Report"; } }
            /// <summary>
            /// A "Bug Reports" folder under Url.UserDocumentsApplicationPath, built fresh on each
            /// read.
            /// </summary>
            public static IUrl DefaultFolder { get { return Url.UserDocumentsApplicationPath.AddFolder("Bug Reports"); } }

            /// <summary>
            /// Requests a file named "Bug Report" with this class's extension in DefaultFolder,
            /// hands that url to FileSystem.Default.GenerateUniqueUrl and returns what it gives.
            /// </summary>
            public static IUrl GenerateNewUrl()
            {
                var requestedUrl = FileExtensions.RalrarexBugReport.DefaultFolder.AddFile("Bug Report", FileExtensions.RalrarexBugReport.DefaultExtension);
                return FileSystem.Default.GenerateUniqueUrl(requestedUrl);
            }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProject for BallotStudio and included in its AllExtensions.
        /// </summary>
        public class RalrarexBallotProject
        {
            public static string DefaultExtension { get { return "bssballot"; } }
            public static string Extensions { get { return "bssballot"; } }
            public static string Type { get { return "Ballot Project"; } }
        }

        public class RalrarexInstaller
        {
            public static string DefaultExtension { get { return "bssinstall"; } }
            public static string Extensions { get { return "bssinstall"; } }
            public static string Type { get { return "Installer"; } }
        }

        public class RalrarexQuizProjectTemplate
        {
            public static string DefaultExtension { get { return "bssquizt"; } }
            public static string Extensions { get { return "bssquizt"; } }
            public static string Type { get { return "Quiz Project Template"; } }
        }

        public class RalrarexBallotProjectExchange
        {
            public static string DefaultExtension { get { return "bssballotx"; } }
            public static string Extensions { get { return "bssballotx"; } }
            public static string Type { get { return "Ballot Project Exchange"; } }
        }

        /// <summary>
        /// Type builds its label from GlobalVariables.Company on each read.
        /// </summary>
        public class RalrarexStatisticsServer
        {
            public static string DefaultExtension { get { return "wa-as-report"; } }
            public static string Extensions { get { return "wa-as-report"; } }
            public static string Type { get { return "{0} AppStats Report".Fmt(GlobalVariables.Company); } }
        }

        /// <summary>
        /// Selected by RalrarexAnalyticsQuery when the brand is Statistics.
        /// </summary>
        public class RalrarexStatisticsQuery
        {
            public static string DefaultExtension { get { return "wa-as-query"; } }
            public static string Extensions { get { return "wa-as-query"; } }
            public static string Type { get { return "{0} AppStats Google Query".Fmt(GlobalVariables.Company); } }
        }

        /// <summary>
        /// Label built from GlobalVariables.Company on each read, like the AppStats and HelpStats
        /// classes.
        /// </summary>
        public class AmcReport
        {
            public static string DefaultExtension { get { return "amcreport"; } }
            public static string Extensions { get { return "amcreport"; } }
            public static string Type { get { return "{0} Report Template".Fmt(GlobalVariables.Company); } }
        }

        public class RalrarexToc
        {
            public static string DefaultExtension { get { return "bsstoc"; } }
            public static string Extensions { get { return "bsstoc"; } }
            public static string Type { get { return "TOC"; } }
        }

        public class RalrarexTargetOutput
        {
            public static string DefaultExtension { get { return "bssout"; } }
            public static string Extensions { get { return "bssout"; } }
            public static string Type { get { return "Target Output"; } }
        }

        /// <summary>
        /// "xamlres" also appears in Xaml's combined list; the first pass reaches this class and
        /// answers "Stylesheet".
        /// </summary>
        public class RalrarexResource
        {
            public static string DefaultExtension { get { return "xamlres"; } }
            public static string Extensions { get { return "xamlres"; } }
            public static string Type { get { return "Stylesheet"; } }
        }

        /// <summary>
        /// Also merged into Xaml.Extensions; lookup answers "Snippet" in the first pass.
        /// </summary>
        public class RalrarexSnippet
        {
            public static string DefaultExtension { get { return "xamlsnp"; } }
            public static string Extensions { get { return "xamlsnp"; } }
            public static string Type { get { return "Snippet"; } }
        }

        /// <summary>
        /// Also merged into Xaml.Extensions; lookup answers "Topic" in the first pass.
        /// </summary>
        public class RalrarexTopic
        {
            public static string DefaultExtension { get { return "xamldoc"; } }
            public static string Extensions { get { return "xamldoc"; } }
            public static string Type { get { return "Topic"; } }
        }

        public class RalrarexDrawing
        {
            public static string DefaultExtension { get { return "xamldraw"; } }
            public static string Extensions { get { return "xamldraw"; } }
            public static string Type { get { return "Drawing"; } }
        }

        public class RalrarexAnalyticsServer
        {
            public static string DefaultExtension { get { return "teldedor"; } }
            public static string Extensions { get { return "teldedor"; } }
            public static string Type { get { return "TELDEDOR Report"; } }
        }

        /// <summary>
        /// Under Statistics or HelpStats each property delegates to that brand's query class. For
        /// any other brand it returns its own fixed extension and label. Under HelpStats,
        /// Extensions gives "wa-hs-query" and Type gives the company-prefixed HelpStats query
        /// label.
        /// </summary>
        public class RalrarexAnalyticsQuery
        {
            public static string DefaultExtension
            {
                get
                {
                    if (Branding.Name == Brand.Statistics) { return FileExtensions.RalrarexStatisticsQuery.DefaultExtension; }
                    if (Branding.Name == Brand.HelpStats) { return FileExtensions.RalrarexHelpStatsQuery.DefaultExtension; }
                    return "wquery";
                }
            }
            public static string Extensions
            {
                get
                {
                    if (Branding.Name == Brand.Statistics) { return FileExtensions.RalrarexStatisticsQuery.Extensions; }
                    if (Branding.Name == Brand.HelpStats) { return FileExtensions.RalrarexHelpStatsQuery.Extensions; }
                    return "wquery";
                }
            }
            public static string Type
            {
                get
                {
                    if (Branding.Name == Brand.Statistics) { return FileExtensions.RalrarexStatisticsQuery.Type; }
                    if (Branding.Name == Brand.HelpStats) { return FileExtensions.RalrarexHelpStatsQuery.Type; }
                    return "TELDEDOR Google Query";
                }
            }
        }

        /// <summary>
        /// "wargzip" is also merged into Zip.Extensions; the first pass answers with this Type.
        /// </summary>
        public class RalrarexAnalyticsArchive
        {
            public static string DefaultExtension { get { return "wargzip"; } }
            public static string Extensions { get { return "wargzip"; } }
            public static string Type { get { return "TELDEDOR Data Archive"; } }
        }

        public class RalrarexAnalyticsGenericFormat
        {
            public static string DefaultExtension { get { return "wgenfmt"; } }
            public static string Extensions { get { return "wgenfmt"; } }
            public static string Type { get { return "TELDEDOR Generic Format"; } }
        }

        /// <summary>
        /// Fallback of RalrarexBrandedProject for XamlHelpStudio and any brand it does not match.
        /// </summary>
        public class RalrarexXamlHelpProject
        {
            public static string DefaultExtension { get { return "bssxhlp"; } }
            public static string Extensions { get { return "bssxhlp"; } }
            public static string Type { get { return "XamlHelp Project"; } }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProjectExchange for Twister; its extension is also merged
        /// into Zip.Extensions.
        /// </summary>
        public class RalrarexTwisterProjectExchange
        {
            public static string DefaultExtension { get { return "bsstwistx"; } }
            public static string Extensions { get { return "bsstwistx"; } }
            public static string Type { get { return "Twister Project Exchange"; } }
        }

        /// <summary>
        /// Fallback of RalrarexBrandedProjectExchange; its extension is also merged into
        /// Zip.Extensions.
        /// </summary>
        public class RalrarexXamlHelpProjectExchange
        {
            public static string DefaultExtension { get { return "bssxhlpx"; } }
            public static string Extensions { get { return "bssxhlpx"; } }
            public static string Type { get { return "XamlHelp Project Exchange"; } }
        }

        public class RalrarexSurveyTemplate
        {
            public static string DefaultExtension { get { return "bsssurveytemplate"; } }
            public static string Extensions { get { return "bsssurveytemplate"; } }
            public static string Type { get { return "Simple Survey Template"; } }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProjectExchange for SurveyStudio.
        /// </summary>
        public class RalrarexSurveyProjectExchange
        {
            public static string DefaultExtension { get { return "bsssurveyx"; } }
            public static string Extensions { get { return "bsssurveyx"; } }
            public static string Type { get { return "Survey Project Exchange"; } }
        }

        /// <summary>
        /// Same brand switch as the template class but with no XamlHelpStudio branch, so that brand
        /// and any unmatched one both reach the XamlHelp project values.
        /// </summary>
        public class RalrarexBrandedProject
        {
            public static string DefaultExtension
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProject.DefaultExtension; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProject.DefaultExtension; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProject.DefaultExtension; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProject.DefaultExtension; }
                    return RalrarexXamlHelpProject.DefaultExtension;
                }
            }

            public static string Extensions
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProject.Extensions; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProject.Extensions; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProject.Extensions; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProject.Extensions; }
                    return RalrarexXamlHelpProject.Extensions;
                }
            }

            /// <summary>
            /// Brand-independent union of all five project extensions, unlike Extensions, which
            /// gives only the current brand's.
            /// </summary>
            public static string AllExtensions
            {
                get
                {
                    return ExtensionList.Append(
                        RalrarexTwisterProject.Extensions,
                        RalrarexSurveyProject.Extensions,
                        RalrarexQuizProject.Extensions,
                        RalrarexBallotProject.Extensions,
                        RalrarexXamlHelpProject.Extensions);
                }
            }

            public static string Type
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProject.Type; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProject.Type; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProject.Type; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProject.Type; }
                    return RalrarexXamlHelpProject.Type;
                }
            }

            /// <summary>
            /// Display label meant to accompany OpenableExtensions for the current brand.
            /// </summary>
            public static string OpenableType
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return "Twister Project and Template"; }
                    if (Branding.Name == Brand.SurveyStudio) { return "Survey Project and Template"; }
                    if (Branding.Name == Brand.QuizStudio) { return "Quiz Project and Template"; }
                    if (Branding.Name == Brand.BallotStudio) { return "Ballot Project and Template"; }
                    return "XamlHelp Project and Template";
                }
            }

            /// <summary>
            /// Current brand's project, exchange and template extensions merged into one list.
            /// Under Twister it holds "bsstwist", "bsstwistx" and "bsstwistt".
            /// </summary>
            public static string OpenableExtensions
            {
                get
                {
                    return ExtensionList.Append(
                        Extensions,
                        RalrarexBrandedProjectExchange.Extensions,
                        RalrarexBrandedProjectTemplate.Extensions);
                }
            }
        }

        /// <summary>
        /// Same pattern as the branded template: five brand checks in a fixed order, then the
        /// XamlHelp exchange as fallback, evaluated on each read.
        /// </summary>
        public class RalrarexBrandedProjectExchange
        {
            public static string DefaultExtension
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProjectExchange.DefaultExtension; }
                    if (Branding.Name == Brand.XamlHelpStudio) { return RalrarexXamlHelpProjectExchange.DefaultExtension; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProjectExchange.DefaultExtension; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProjectExchange.DefaultExtension; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProjectExchange.DefaultExtension; }
                    return RalrarexXamlHelpProjectExchange.DefaultExtension;
                }
            }

            public static string Extensions
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProjectExchange.Extensions; }
                    if (Branding.Name == Brand.XamlHelpStudio) { return RalrarexXamlHelpProjectExchange.Extensions; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProjectExchange.Extensions; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProjectExchange.Extensions; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProjectExchange.Extensions; }
                    return RalrarexXamlHelpProjectExchange.Extensions;
                }
            }

            public static string Type
            {
                get
                {
                    if (Branding.Name == Brand.Twister) { return RalrarexTwisterProjectExchange.Type; }
                    if (Branding.Name == Brand.XamlHelpStudio) { return RalrarexXamlHelpProjectExchange.Type; }
                    if (Branding.Name == Brand.SurveyStudio) { return RalrarexSurveyProjectExchange.Type; }
                    if (Branding.Name == Brand.QuizStudio) { return RalrarexQuizProjectExchange.Type; }
                    if (Branding.Name == Brand.BallotStudio) { return RalrarexBallotProjectExchange.Type; }
                    return RalrarexXamlHelpProjectExchange.Type;
                }
            }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProjectTemplate for BallotStudio.
        /// </summary>
        public class RalrarexBallotProjectTemplate
        {
            public static string DefaultExtension { get { return "bssballott"; } }
            public static string Extensions { get { return "bssballott"; } }
            public static string Type { get { return "Ballot Project Template"; } }
        }

        /// <summary>
        /// LookupMimeType maps it to "application/pdf". "pdf" is also in Binary, but this
        /// first-pass class answers LookupFileType.
        /// </summary>
        public class AdobePdf
        {
            public static string DefaultExtension { get { return "pdf"; } }
            public static string Extensions { get { return "pdf"; } }
            public static string Type { get { return "PDF"; } }
        }
        
        /// <summary>
        /// LookupMimeType maps "docx" to the OpenXML word-processing MIME type.
        /// </summary>
        public class MsOfficeWord
        {
            public static string DefaultExtension { get { return "docx"; } }
            public static string Extensions { get { return "docx"; } }
            public static string Type { get { return "MS Word"; } }
        }

        /// <summary>
        /// LookupMimeType tests this list before Xps and PDF, mapping "pptx" to the OpenXML
        /// presentation MIME type.
        /// </summary>
        public class MsOfficePowerPoint
        {
            public static string DefaultExtension { get { return "pptx"; } }
            public static string Extensions { get { return "pptx"; } }
            public static string Type { get { return "MS PowerPoint"; } }
        }

        /// <summary>
        /// Last list LookupMimeType tests before falling back to "application/" plus the extension.
        /// </summary>
        public class MsOfficeExcel
        {
            public static string DefaultExtension { get { return "xlsx"; } }
            public static string Extensions { get { return "xlsx"; } }
            public static string Type { get { return "MS Excel"; } }
        }

        /// <summary>
        /// Selected by RalrarexBrandedProject for Twister and included in its AllExtensions.
        /// </summary>
        public class RalrarexTwisterProject
        {
            public static string DefaultExtension { get { return "bsstwist"; } }
            public static string Extensions { get { return "bsstwist"; } }
            public static string Type { get { return "Twister Project"; } }
        }
    }
}
