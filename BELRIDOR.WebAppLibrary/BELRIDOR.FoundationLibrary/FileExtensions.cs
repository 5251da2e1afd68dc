/*
 * Maps file extensions to display names for a family of application and common file formats, and
 * resolves an extension back to a display name. Each nested class is a static descriptor with at
 * most a default extension, a semicolon-separated extension list, a type name and sometimes
 * open-mode keys or folders. The branded descriptors forward to a concrete descriptor chosen by
 * the current Branding.Name. LookupFileType tries the PresetFileTypes dictionary, then the
 * CachedFileTypes dictionary, then scans the nested descriptors by reflection and caches what it
 * finds. The static constructor creates both dictionaries as empty before any lookup can run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
namespace BELRIDOR.FoundationLibrary{
	public abstract class FileExtensions{
		/// <summary>
		/// Both dictionaries use the default string comparer, so keys are case-sensitive: "PNG" and
		/// "png" are separate entries.
		/// </summary>
		static FileExtensions(){
			PresetFileTypes = new Dictionary<string, string>();

			CachedFileTypes = new Dictionary<string, string>();
		} //static FileExtensions()

		/// <summary>
		/// Exchange descriptors like this one are also listed inside Zip.Extensions for some
		/// brands, so those extensions are reachable from two descriptors during a lookup.
		/// </summary>
		public class RalrarexSurveyProjectExchange{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{return "bsssurveyx";}}

			public static string Type{get{ return "Survey Project Exchange";}}
		} //public class RalrarexSurveyProjectExchange

		/// <summary>
		/// Each property re-reads Branding.Name on every call, so a brand change is seen at once
		/// and nothing here is cached.
		/// </summary>
		public class RalrarexBrandedProjectTemplate{
			//branding
			public static string DefaultExtension{
				get{
					// Any brand not matched here, including none at all, falls through to the
					// XamlHelp template, so XamlHelpStudio and the final else return the same
					// value.
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProjectTemplate.DefaultExtension;
					else if(Branding.Name==Brand.XamlHelpStudio) return FileExtensions.RalrarexXamlHelpProjectTemplate.DefaultExtension;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProjectTemplate.DefaultExtension;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProjectTemplate.DefaultExtension;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProjectTemplate.DefaultExtension;
					else return FileExtensions.RalrarexXamlHelpProjectTemplate.DefaultExtension;
				}
			} //public static string DefaultExtension

			public static string Extensions{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProjectTemplate.Extensions;
					else if(Branding.Name==Brand.XamlHelpStudio) return FileExtensions.RalrarexXamlHelpProjectTemplate.Extensions;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProjectTemplate.Extensions;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProjectTemplate.Extensions;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProjectTemplate.Extensions;
					else return FileExtensions.RalrarexXamlHelpProjectTemplate.Extensions;
				}
			} //public static string Extensions

			public static string Type{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProjectTemplate.Type;
					else if(Branding.Name==Brand.XamlHelpStudio) return FileExtensions.RalrarexXamlHelpProjectTemplate.Type;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProjectTemplate.Type;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProjectTemplate.Type;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProjectTemplate.Type;
					else return FileExtensions.RalrarexXamlHelpProjectTemplate.Type;
				}
			} //public static string Type
			//end branding

			public static IUrl DefaultFolder{
				// Templates live under a "Templates" subfolder of the user's application documents
				// path; the IUrl is rebuilt on each read.
				get{ return Url.UserDocumentsApplicationPath.AddFolder("Templates"); }
			} //public static IUrl DefaultFolder
		}//public class RalrarexBrandedProjectTemplate

		/// <summary>
		/// Default and list both spell out the same literal instead of the list forwarding to the
		/// default, so a change must be made in both places.
		/// </summary>
		public class RalrarexBallotProjectTemplate{
			public static string DefaultExtension{get{ return "bssballott"; }}

			public static string Extensions{get{ return "bssballott"; }}

			public static string Type{get{ return "Ballot Project Template";}}
		} //public class RalrarexBallotProjectTemplate

		public class RalrarexInstaller{
			public static string DefaultExtension{get{ return "bssinstall"; }}

			public static string Extensions{get{ return "bssinstall";}}

			public static string Type{ get{ return "Installer";}}
		} //public class RalrarexInstaller

		public class MsOfficeWord{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{ return "docx"; }}

			public static string Type{get{ return "MS Word"; }}
		} //public class MsOfficeWord

		public class MsOfficePowerPoint{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{ return "pptx"; }}

			public static string Type{get{ return "MS PowerPoint";}}
		} //public class MsOfficePowerPoint

		public class MsOfficeExcel{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{ return "xlsx"; }}

			public static string Type{get{ return "MS Excel"; }}
		} //public class MsOfficeExcel

		public class RalrarexXamlHelpProjectExchange{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{ return "bssxhlpx";}}

			public static string Type{get{ return "XamlHelp Project Exchange"; }}
		} //public class RalrarexXamlHelpProjectExchange

		public class RalrarexToc{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsstoc" ;}}

			public static string Type{get{return "TOC"; }}
		} //public class RalrarexToc

		public class RalrarexTargetOutput{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bssout";}}

			public static string Type{get{return "Target Output";}}
		} //public class RalrarexTargetOutput

		public class RalrarexResource{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "xamlres"; }}

			public static string Type{get{ return "Stylesheet";}}
		} //public class RalrarexResource

		public class RalrarexSnippet {
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "xamlsnp"; }}

			public static string Type{ get{return "Snippet";}}
		}//public class RalrarexSnippet

		public class RalrarexTopic{
			public static string DefaultExtension{ get{ return Extensions; }}

			public static string Extensions{ get{ return "xamldoc";}}

			public static string Type{ get{return "Topic";}}
		} //public class RalrarexTopic

		public class RalrarexDrawing {
			public static string DefaultExtension{get{return Extensions; }}

			public static string Extensions{get{ return "xamldraw";}}

			public static string Type{ get{ return "Drawing"; }}
		} //public class RalrarexDrawing

		public class RalrarexQuizProjectExchange{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{ return "bssquizx";}}

			public static string Type{get{ return "Quiz Project Exchange"; }}
		} //public class RalrarexQuizProjectExchange

		public class RalrarexSurveyProjectTemplate{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsssurveyt";}}

			public static string Type{get{ return "Survey Project Template";}}
		}//public class RalrarexSurveyProjectTemplate

		public class RalrarexStatisticsServer{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "wa-as-report"; }}

			/// <summary>
			/// The type name is formatted from GlobalVariables.Company on each read, so it follows
			/// the current company value rather than a fixed string.
			/// </summary>
			public static string Type{get{ return "{0} AppStats Report".Fmt(GlobalVariables.Company); }}
		} //public class RalrarexStatisticsServer

		public class RalrarexStatisticsQuery{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "wa-as-query"; }}

			/// <summary>
			/// Like the report type above, this string is built with Fmt from
			/// GlobalVariables.Company every time it is read.
			/// </summary>
			public static string Type{get{ return "{0} AppStats Google Query".Fmt(GlobalVariables.Company);}}
		} //public class RalrarexStatisticsQuery

		public class RalrarexQuizProject{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bssquiz";}}

			public static string Type{get{ return "Quiz Project";}}
		} //public class RalrarexQuizProject

		public class RalrarexTwisterProjectExchange{
			public static string DefaultExtension{get{return Extensions;}}

			public static string Extensions{get{return "bsstwistx";}}

			public static string Type{get{ return "Twister Project Exchange";}}
		} //public class RalrarexTwisterProjectExchange

		public class RalrarexSurveyTemplate{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsssurveytemplate"; }}

			public static string Type{get{ return "Simple Survey Template"; }}
		} //public class RalrarexSurveyTemplate

		/// <summary>
		/// Unlike the template and exchange selectors, this one has no explicit XamlHelpStudio
		/// branch; that brand reaches the else and still gets the XamlHelp project.
		/// </summary>
		public class RalrarexBrandedProject{ //Branded
			public static string DefaultExtension{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProject.DefaultExtension;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProject.DefaultExtension;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProject.DefaultExtension;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProject.DefaultExtension;
					else return FileExtensions.RalrarexXamlHelpProject.DefaultExtension;
				}
			} //public static string DefaultExtension

			public static string Extensions{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProject.Extensions;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProject.Extensions;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProject.Extensions;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProject.Extensions;
					else return FileExtensions.RalrarexXamlHelpProject.Extensions;
				}
			} //public static string Extensions

			/// <summary>
			/// Lists the project extensions of all five brands whatever the current brand is, for
			/// example to accept any project file.
			/// </summary>
			public static string AllExtensions{
				get{
					return ExtensionList.Append(
						FileExtensions.RalrarexTwisterProject.Extensions,
						FileExtensions.RalrarexSurveyProject.Extensions,
						FileExtensions.RalrarexQuizProject.Extensions,
						FileExtensions.RalrarexBallotProject.Extensions,
						FileExtensions.RalrarexXamlHelpProject.Extensions
					);
				}
			}

			public static string Type{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProject.Type;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProject.Type;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProject.Type;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProject.Type;
					else return FileExtensions.RalrarexXamlHelpProject.Type;
				}
			} //public static string Type

			/// <summary>
			/// Display name for a file filter that pairs with OpenableExtensions; the brand chooses
			/// the wording in the same order as the other branded selectors.
			/// </summary>
			public static string OpenableType{
				get{
					if(Branding.Name==Brand.Twister) return "Twister Project and Template";
					else if(Branding.Name==Brand.SurveyStudio) return "Survey Project and Template";
					else if(Branding.Name==Brand.QuizStudio) return "Quiz Project and Template";
					else if(Branding.Name==Brand.BallotStudio) return "Ballot Project and Template";
					else return "XamlHelp Project and Template";
				}
			} //public static string OpenableType

			/// <summary>
			/// Combines the current brand's project, exchange and template extensions; under the
			/// Twister brand this yields bsstwist, bsstwistx and bsstwistt joined by
			/// ExtensionList.Append.
			/// </summary>
			public static string OpenableExtensions{
				get{
					return ExtensionList.Append(
						Extensions,
						FileExtensions.RalrarexBrandedProjectExchange.Extensions,
						FileExtensions.RalrarexBrandedProjectTemplate.Extensions
					);
				}
			} //public static string OpenableExtensions
		}//public class RalrarexBrandedProject

		public class RalrarexQuizProjectTemplate{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bssquizt"; }}

			public static string Type{get{ return "Quiz Project Template";}}
		} //public class RalrarexQuizProjectTemplate

		public class RalrarexBugReport{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bssbug";}}

			public static string Type{get{ return "Bug Report";}}

			/// <summary>
			/// Bug reports go in a "Bug Reports" subfolder of the user's application documents
			/// path.
			/// </summary>
			public static IUrl DefaultFolder{get{ return Url.UserDocumentsApplicationPath.AddFolder("Bug Reports"); }}

			/// <summary>
			/// Builds a candidate named "Bug Report" with the bssbug extension in DefaultFolder,
			/// then returns what FileSystem.Default.GenerateUniqueUrl makes of it, not the raw
			/// candidate.
			/// </summary>
			public static IUrl GenerateNewUrl(){
				var url=DefaultFolder.AddFile("Bug Report",DefaultExtension);
				url=FileSystem.Default.GenerateUniqueUrl(url);

				return url;
			} //public static IUrl GenerateNewUrl()

		} //public class RalrarexBugReport

		public class RalrarexXamlHelpProjectTemplate{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bssxhlpt"; }}

			public static string Type{get{return "XamlHelp Project Template"; }}
		} //public class RalrarexXamlHelpProjectTemplate

		/// <summary>
		/// Same brand order and fallback as the template selector: Twister, XamlHelpStudio,
		/// SurveyStudio, QuizStudio, BallotStudio, then XamlHelp.
		/// </summary>
		public class RalrarexBrandedProjectExchange{
			public static string DefaultExtension{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProjectExchange.DefaultExtension;
					else if(Branding.Name==Brand.XamlHelpStudio) return FileExtensions.RalrarexXamlHelpProjectExchange.DefaultExtension;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProjectExchange.DefaultExtension;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProjectExchange.DefaultExtension;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProjectExchange.DefaultExtension;
					else return FileExtensions.RalrarexXamlHelpProjectExchange.DefaultExtension;
				}
			} //public static string DefaultExtension

			public static string Extensions{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProjectExchange.Extensions;
					else if(Branding.Name==Brand.XamlHelpStudio) return FileExtensions.RalrarexXamlHelpProjectExchange.Extensions;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProjectExchange.Extensions;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProjectExchange.Extensions;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProjectExchange.Extensions;
					else return FileExtensions.RalrarexXamlHelpProjectExchange.Extensions;
				}
			} //public static string Extensions

			public static string Type{
				get{
					if(Branding.Name==Brand.Twister) return FileExtensions.RalrarexTwisterProjectExchange.Type;
					else if(Branding.Name==Brand.XamlHelpStudio) return FileExtensions.RalrarexXamlHelpProjectExchange.Type;
					else if(Branding.Name==Brand.SurveyStudio) return FileExtensions.RalrarexSurveyProjectExchange.Type;
					else if(Branding.Name==Brand.QuizStudio) return FileExtensions.RalrarexQuizProjectExchange.Type;
					else if(Branding.Name==Brand.BallotStudio) return FileExtensions.RalrarexBallotProjectExchange.Type;
					else return FileExtensions.RalrarexXamlHelpProjectExchange.Type;
				}
			} //public static string Type
		} //public class RalrarexBrandedProjectExchange

		public class RalrarexBallotProjectExchange{
			public static string DefaultExtension{get{ return "bssballotx"; }}

			public static string Extensions{get{return "bssballotx"; }}

			public static string Type{get{ return "Ballot Project Exchange"; }}
		}//public class RalrarexBallotProjectExchange

		public class AdobePdf{
			public static string DefaultExtension{get{ return Extensions;}}

			public static string Extensions{get{ return "pdf";}}

			public static string Type{ get{ return "PDF";}}
		} //public class AdobePdf

		public class RalrarexSurveyProject{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsssurvey"; }}

			public static string Type{get{ return "Survey Project"; }}
		} //public class RalrarexSurveyProject

		public class RalrarexBallotProject{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bssballot";}}

			public static string Type{get{ return "Ballot Project"; }}
		} //public class RalrarexBallotProject

		public class RalrarexXamlHelpProject{
			public static string DefaultExtension{get{ return Extensions;}}

			public static string Extensions{get{ return "bssxhlp";}}

			public static string Type{get{ return "XamlHelp Project";} }
		} //public class RalrarexXamlHelpProject

		public class RalrarexTwisterProject{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsstwist";}}

			public static string Type{get{return "Twister Project"; }}
		} //public class RalrarexTwisterProject

		/// <summary>
		/// Defines GenericType, which LookupFileType treats as a marker for a catch-all descriptor
		/// and skips on its first pass.
		/// </summary>
		public class Xaml{
			public static string DefaultExtension{
				get{ return "xaml"; }
			} //public static string DefaultExtension

			public static string Extensions{
				// The list is "xaml" plus the topic, snippet and resource extensions (xamldoc,
				// xamlsnp, xamlres), so all of them resolve to the XAML type only when no more
				// specific descriptor claims them first.
				get{ return ExtensionList.Append(DefaultExtension, FileExtensions.RalrarexTopic.Extensions, FileExtensions.RalrarexSnippet.Extensions, FileExtensions.RalrarexResource.Extensions); }
			} //public static string Extensions

			/// <summary>
			/// A new FileExtensionInfo is built on every read, pairing the combined XAML list with
			/// the edit open key and the editable type name; changing the returned object does not
			/// affect later reads.
			/// </summary>
			public static FileExtensionInfo InfoForEdit{get{ return new FileExtensionInfo{ExtensionList = FileExtensions.Xaml.Extensions, OpenAs=OpenForEdit, Type=FileExtensions.Xaml.TypeForEdit};}}

			/// <summary>
			/// Same list as InfoForEdit but with the view key and the plain XAML type name.
			/// </summary>
			public static FileExtensionInfo InfoForViewing{get{ return new FileExtensionInfo{ExtensionList=FileExtensions.Xaml.Extensions, OpenAs=FileExtensions.Xaml.OpenForViewing, Type=FileExtensions.Xaml.TypeForViewing}; } }

			public static string OpenForEdit{get{ return "xaml-edit"; }}

			public static string OpenForViewing{get{ return "xaml-view"; }}

			public static string Type{ get{return "XAML Document"; }}

			/// <summary>
			/// Only the presence of this property matters to LookupFileType; its value is never
			/// read there.
			/// </summary>
			public static string GenericType{ get{ return Type; }}

			public static string TypeForEdit{ get{ return "XAML Document (editable)"; }}

			public static string TypeForViewing{ get{ return Type; }}
		} //public class Xaml

		/// <summary>
		/// A catch-all for ZIP-based containers: its list takes in several application formats that
		/// are stored as archives, and its GenericType keeps it from shadowing their own
		/// descriptors.
		/// </summary>
		public class Zip{
			public static string DefaultExtension{get{ return "zip"; }}

			/// <summary>
			/// The literal part already holds several extensions; ExtensionList.Append accepts it
			/// alongside single extensions from other descriptors.
			/// </summary>
			public static string Extensions{get{ return ExtensionList.Append("zip;xps;epub;xap", FileExtensions.XamlCompressedHelp.Extensions, FileExtensions.RalrarexAnalyticsArchive.Extensions, FileExtensions.RalrarexTwisterProjectExchange.Extensions, FileExtensions.RalrarexTwisterProjectTemplate.Extensions, FileExtensions.RalrarexXamlHelpProjectTemplate.Extensions, FileExtensions.RalrarexXamlHelpProjectExchange.Extensions); }}

			public static string Type{get{ return "ZIP Archive";}}

			/// <summary>
			/// Marks this descriptor as generic, so a lookup of for example "bsstwistx" returns
			/// "Twister Project Exchange" on the first pass instead of "ZIP Archive".
			/// </summary>
			public static string GenericType{ get{ return Type; }}
		} //public class Zip

		public class Silverlight{
			public static string DefaultExtension{get{ return Extensions;}}

			public static string Extensions{get{ return "xap";}}

			public static string Type{get{ return "Silverlight Application";}}
		} //public class Silverlight

		public class Html{
			public static string DefaultExtension{
				get{return "htm";}
			} //public static string DefaultExtension

			public static string Extensions{get{ return "htm;html;xhtm;xhtml";}}

			public static string OpenForEdit{get{return "html-edit";}}

			public static string OpenForViewing{get{ return "html-view";}}

			public static string Type{get{ return "Web Page"; }}
		} //public class Html

		/// <summary>
		/// Shares its first four extensions with Html and its server page extensions with Text;
		/// neither has GenericType, so for "aspx" the lookup returns whichever of the two the scan
		/// reaches first.
		/// </summary>
		public class HtmlLike{
			/// <summary>
			/// Forwards to Html, so both descriptors default to "htm".
			/// </summary>
			public static string DefaultExtension{
				get{ return FileExtensions.Html.DefaultExtension; }
			} //public static string DefaultExtension

			public static string Extensions{
				get{return "htm;html;xhtm;xhtml;asp;aspx;jsp";}
			} //public static string Extensions

			public static string Type{
				get{return "Web/Server Page"; }
			} //public static string Type
		} //public class HtmlLike

		/// <summary>
		/// Its list mixes source, project, log and markup extensions that all open as plain text.
		/// </summary>
		public class Text{ //note EDL, Csv
			public static string DefaultExtension{
				get{return "txt";}
			} //public static string DefaultExtension

			public static string Extensions{get{ return "txt;text;h;cs;cpp;m;log;csproj;vdproj;xml;js;asp;aspx;jsp";}}

			public static string OpenForEdit{get{return "text-edit";}}

			public static string OpenForViewing{get{return "text-view";}}

			public static string Type{get{ return "Text Document"; }}
		} //public class Text

		public class Xps{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{return "xps";}}

			public static string OpenForViewing{get{return "xps-view";}}

			public static string Type{get{ return "XPS Document";}}
		} //public class Xps

		/// <summary>
		/// Has no DefaultExtension, only a list and type, which is enough for LookupFileType to
		/// match "mchelp".
		/// </summary>
		public class DotNetHelp{
			public static string Extensions{get{ return "mchelp";}}

			public static string Type{get{ return "MadCap DotNet Help";}}
		} //public class DotNetHelp

		public class XamlHelp{
			public static string DefaultExtension{
				get{ return "xamlhelp"; }
			} //public static string DefaultExtension

			/// <summary>
			/// Covers both the plain and compressed help extensions; Zip also lists the compressed
			/// one.
			/// </summary>
			public static string Extensions{
				get{ return ExtensionList.Append("xamlhelp",XamlCompressedHelp.Extensions); }
			} //public static string Extensions

			public static string Type{get{ return "NorreVel Xaml Help"; }}
		} //public class XamlHelp

		public class XamlCompressedHelp{
			public static string DefaultExtension{
				get{ return Extensions; }
			} //public static string DefaultExtension

			public static string Extensions{get{ return "xamlhelpz";}}

			public static string Type{get{ return "NorreVel Compressed Xaml Help";}}
		} //public class XamlCompressedHelp

		/// <summary>
		/// Exposes a fixed project file name instead of an Extensions property, so LookupFileType
		/// skips this descriptor entirely.
		/// </summary>
		public class RoboHelp{
			public static string ProjectFile{get{return "whproj.xml"; }}

			public static string Type{get{ return "Adobe RoboHelp Project";}}
		} //public class RoboHelp

		public class Image{
			/// <summary>
			/// Null until a caller assigns Extensions; while null the getter supplies the built-in
			/// list.
			/// </summary>
			static string _smImageExtensions;
			/// <summary>
			/// Backing store for WebExtensions, with the same null-means-default rule.
			/// </summary>
			static string _smImageWebExtensions;

			public static string DefaultExtension{
				get{ return "png"; }
			} //public static string DefaultExtension

			/// <summary>
			/// Derived from Extensions on each read, so an assigned override shows up in the
			/// patterns as well.
			/// </summary>
			public static string Patterns{
				get{ return ExtensionList.ToPatternList(Extensions); }
			} //public static string Patterns

			/// <summary>
			/// Assigning null restores the built-in "gif;png;jpg" list, since the getter falls back
			/// with ??.
			/// </summary>
			public static string WebExtensions{get{ return _smImageWebExtensions ?? "gif;png;jpg"; } set{_smImageWebExtensions=value;}}

			public static string Extensions{
				// Any override assigned here is also what LookupFileType sees when it matches
				// image extensions.
				get{ return _smImageExtensions ?? "gif;png;jpg;jpeg;hdp;jpe;jfif;bmp;tif;tiff;dib";}
				set{_smImageExtensions=value;}
			}

			public static string Type{get{return "Image"; }}
		} //public class Image

		public class Binary{
			/// <summary>
			/// Null until a caller assigns Extensions, in which case the Zip list plus the literal
			/// below is used.
			/// </summary>
			static string _smBinaryExtensions;

			public static string DefaultExtension{
				get{ return "png"; }
			} //public static string DefaultExtension

			public static string Patterns{
				get{ return ExtensionList.ToPatternList(Extensions); }
			} //public static string Patterns

			public static string Extensions{
				// When no override is set, the list starts with everything in Zip.Extensions, so
				// it also contains the application archive extensions that Zip gathers.
				get{ return _smBinaryExtensions ?? ExtensionList.Append(FileExtensions.Zip.Extensions,"drv;sys;dmp;prx;bin;pdf;xps;suo;exe;dll;jpg;jpeg;tif;tiff;bmp;png;bmp;swfd;swf;avi;mv;mpeg;mpe;"); }
				set{ _smBinaryExtensions=value;}
			}

			public static string Type{get{ return "Binary"; }}

			/// <summary>
			/// Makes Binary generic like Zip and Xaml, so an extension such as "pdf" resolves to
			/// "PDF" on the first pass rather than "Binary".
			/// </summary>
			public static string GenericType{ get{ return Type; }}
		} //public class Binary

		public class Chm{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "chm";}}

			public static string Type{get{ return "Microsoft HTML Help";}}
		} //public class Chm

		public class Png{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "png";}}

			public static string Type{get{ return "Portable Networks Graphics";}}
		} //public class Png

		public class RalrarexLicenseKey{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsskey";}}

			public static string Type{get{ return "License Key"; }}
		} //public class RalrarexLicenseKey

		public class RalrarexTwisterProjectTemplate{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "bsstwistt";}}

			public static string Type{get{ return "Twister Project Template";}}
		} //public class RalrarexTwisterProjectTemplate

		#region Analytics
		public class RalrarexAnalyticsServer{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "teldedor";}}

			public static string Type{get{ return "TELDEDOR Report"; }}
		} //public class RalrarexAnalyticsServer

		public class RalrarexAnalyticsQuery{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "wquery";}}

			public static string Type{get{ return "TELDEDOR Google Query";}}
		} //public class RalrarexAnalyticsQuery

		public class RalrarexAnalyticsArchive{
			public static string DefaultExtension{get{ return Extensions; }}

			public static string Extensions{get{ return "wargzip";}}

			public static string Type{get{ return "TELDEDOR Data Archive";}}
		} //public class RalrarexAnalyticsArchive
		#endregion

		/// <summary>
		/// Consulted before the cache and the reflection scan, so an entry here overrides any
		/// descriptor; the setter can replace the whole dictionary.
		/// </summary>
		public static Dictionary<string, string> PresetFileTypes{get;set;}

		/// <summary>
		/// Filled by LookupFileType with each result found by reflection; misses are never stored,
		/// so an unknown extension is rescanned on every call.
		/// </summary>
		public static Dictionary<string, string> CachedFileTypes{get;set;}

		/// <summary>
		/// Passes url.Extension through unchanged, so whatever form it has (case, leading dot) must
		/// match the dictionary keys and the extension lists.
		/// </summary>
		public static string LookupFileType(IUrl url){
			return LookupFileType(url.Extension);
		} //public static string LookupFileType(IUrl url)

		/// <summary>
		/// Returns null when no dictionary entry and no descriptor matches ext.
		/// </summary>
		public static string LookupFileType(string ext){
			// TryGetValue sets val to null on a miss, so val is still null if every step below
			// fails.
			string val=null;
			if(PresetFileTypes.TryGetValue(ext,out val)) return val;
			else if(CachedFileTypes.TryGetValue(ext,out val)) return val;
			else
				{
					// ok means generic descriptors are allowed in the current pass.
					var ok=false;
					// Two passes: the first ignores descriptors that declare GenericType, the
					// second includes them, so a specific descriptor always wins over a catch-all.
					var loops=2; //look once for all types with extension, again just for built in types
					// Branded descriptors are included too, so with the Twister brand "bsstwist"
					// may be matched through RalrarexBrandedProject; it gives the same type name
					// as RalrarexTwisterProject.
					var types=typeof(FileExtensions).GetNestedTypes(BindingFlags.Public | BindingFlags.Static);
					for(;loops>0;loops--){
						// With loops at 2 ok is false (first pass, generic types skipped); with
						// loops at 1 ok is true (second pass, all types).
						ok=loops==1;
						foreach(var type in types){
							// For example Zip, Binary and Xaml are skipped here in the first pass
							// because each declares GenericType.
							if(!ok){
								var info=type.GetProperty("GenericType");
								if(info!=null) continue;
							} //if(!ok)

							// Descriptors without an Extensions property, such as RoboHelp, fall
							// through both checks below and are never matched.
							var info1=type.GetProperty("Extensions");
							var info2=type.GetProperty("Type");
							if(info1!=null){
								// Passing type as the target is harmless: for static properties
								// GetValue ignores the target object.
								var extensions=(string)info1.GetValue(type,null);
								if(extensions!=null){
									// The semicolon-separated string is parsed afresh for each
									// descriptor on each scan, which is why results are cached.
									var l=new ExtensionList(extensions);
									if(l.ContainsExtension(ext)){
										val=(string)info2.GetValue(type,null);

										// Stored before returning so the next lookup of the same
										// ext is answered from the cache without reflection.
										CachedFileTypes[ext]=val;
										return val;
									} //if(l.ContainsExtension(ext))
								} //if(extensions!=null)
							} //if(info1!=null)
						} //foreach(var type in types)
					} //for

					// Reached only when neither pass found a match; val is null here.
					return val;
				} //if not found in lists
		} //public static string LookupFileType(string ext)

		/// <summary>
		/// Open-mode key for viewing in general, next to the format-specific keys such as
		/// "html-view" and "xaml-view".
		/// </summary>
		public static string OpenForViewing{get{return "view";}}
	} //public abstract class FileExtensions
} //namespace BELRIDOR.FoundationLibrary
