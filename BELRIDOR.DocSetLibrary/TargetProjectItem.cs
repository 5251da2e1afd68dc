/*
 * Wraps one XML Target element of a doc set project and exposes its attributes and child elements
 * as typed properties, most of whose setters write the attribute and then raise a property-changed
 * notification. Links are stored relative to the owning DocSet's BaseFolder and resolved against
 * it again on read. Resource links, prefix and suffix pages and variables fall back to the
 * DocSet's project file when the target does not supply them. The resource file and the output
 * file are cached in fields and reloaded on later reads, while target-local variables live as
 * Variable children of a Variables element, matched by their Name attribute without regard to
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Markup;
using BELRIDOR;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;
using BELRIDOR.DocSetLibrary.Debit;
using BELRIDOR.DocSetLibrary.Analysis;


namespace BELRIDOR.DocSetLibrary
{
	public class TargetProjectItem : ProjectItem, IVariableSource
	{
		/// <summary>
		/// Cached resource file, reused by CachedResourceFile only while its SourceUrl equals the
		/// currently resolved resource link, and replaced by a fresh instance otherwise.
		/// </summary>
		XamlResourceFile _mCachedResourceFile;

		public string SubmissionServer
		{
			get { return Element.GetString("SubmissionServer"); }
			set
			{
				Element.SetAttributeValue("SubmissionServer", value);
				RaisePropertyChangedEvent("SubmissionServer");
			}
		}

		public string ExpirationDayCount
		{
			get { return Element.GetString("ExpirationDayCount"); }
			set
			{
				Element.SetAttributeValue("ExpirationDayCount", value);
				RaisePropertyChangedEvent("ExpirationDayCount");
			}
		}

		public string ReportRecipients
		{
			get { return Element.GetString("ReportRecipients"); }
			set
			{
				Element.SetAttributeValue("ReportRecipients", value);
				RaisePropertyChangedEvent("ReportRecipients");
			}
		}

		/// <summary>
		/// Converts between the stored semicolon-strict form and the legible editing form; the
		/// setter goes through ReportRecipients, so the notification raised names ReportRecipients
		/// rather than this property.
		/// </summary>
		public string UIReportRecipients
		{
			get { return new StringList(ReportRecipients, StringParseMethod.SemicolonStrict).ToString(StringParseMethod.Legible); }
			set { ReportRecipients = new StringList(value, StringParseMethod.Legible).ToString(StringParseMethod.SemicolonStrict); }
		}

		public bool AllQuestionsAreMandatory
		{
			get { return Element.GetBool("AllQuestionsAreMandatory"); }
			set
			{
				Element.SetAttributeValue("AllQuestionsAreMandatory", value);
				RaisePropertyChangedEvent("AllQuestionsAreMandatory");
			}
		}

		public string FtpFolder
		{
			get { return Element.GetString("FtpFolder"); }
			set
			{
				Element.SetAttributeValue("FtpFolder", value);
				RaisePropertyChangedEvent("FtpFolder");
			}
		}

		public string FtpUserName
		{
			get { return Element.GetString("FtpUserName"); }
			set
			{
				Element.SetAttributeValue("FtpUserName", value);
				RaisePropertyChangedEvent("FtpUserName");
			}
		}

		public string FtpServer
		{
			get { return Element.GetString("FtpServer"); }
			set
			{
				Element.SetAttributeValue("FtpServer", value);
				RaisePropertyChangedEvent("FtpServer");
			}
		}

		/// <summary>
		/// Explicit server and did arguments win; when item is given, a null one is filled from the
		/// item's SubmissionServer or DocSetId.
		/// </summary>
		public static string GetPublishLink(TargetProjectItem item, string server, string did)
		{
			string result = null;

			if (item != null)
			{
				if (did == null)
					did = item.DocSetId;
				if (server == null)
					server = item.SubmissionServer;
			}
			// Three server names, compared ignoring case, map to fixed URL templates into which
			// the id is formatted.
			if (server.EqualsIgnoreCase("norrevel"))
			{
				result = "http://www.clientsubmit.example/SubmissionService/Site/Default.aspx?ID={0}".Fmt(did);
			}
			else if (server.EqualsIgnoreCase("web-analysis") || server.EqualsIgnoreCase("web-analysis.net"))
			{
				result = "http://www.results.example/submissions/Default.aspx?ID={0}".Fmt(did);
			}
			else if (server.EqualsIgnoreCase("localhost"))
			{
				result = @"http://localhost/SubmissionService/Site/Default.aspx?ID={0}".Fmt(did);
			}
			else
			{
				// Any other server string is treated as a URL; when it ends with the asmx service
				// file name, it is rebuilt through ToFolder into Site/Default.aspx, and the id is
				// then appended as the ID query parameter.
				var u = new Url(server);
				if (u.ToString().EndsWithIgnoreCase(@"Asmx.SubmissionServer.asmx"))
					u = u.ToFolder().AddFolder("Site").AddFile("Default.aspx");
				result = "{0}?ID={1}".Fmt(u.ToString(), did);
			}

			return result;
		}

		#region Formatting

		public ConditionList ExcludeConditions
		{
			// Parsed anew from the attribute on every read, with a missing attribute giving an
			// empty string, so edits to the returned list persist only when it is assigned back;
			// the setter raises no notification.
			get { return new ConditionList(Element.GetString("ExcludeConditions", "")); }
			set { Element.SetAttribute("ExcludeConditions", value.GetStringValue()); }
		}

		public string DefaultBorderStyleName
		{
			get { return Element.GetString("DefaultBorderStyleName"); }
			set
			{
				Element.SetAttributeValue("DefaultBorderStyleName", value);
				RaisePropertyChangedEvent("DefaultBorderStyleName");
			}
		}

		/// <summary>
		/// Resolves the stored style name through the cached resource dictionary, returning null
		/// when the name is empty, when there is no dictionary, or when the resource found is not a
		/// Style.
		/// </summary>
		public Style DefaultBorderStyle
		{
			get
			{
				string name = this.DefaultBorderStyleName;
				if (name.IsNull())
					return null;
				if (this.CachedResourceDictionary == null)
					return null;
				object r = this.CachedResourceDictionary.LookupResource(name);
				if (!(r is Style))
					return null;
				return r as Style;
			}
			set
			{
				// Null or UnsetValue clears the name; otherwise the name comes from a reverse
				// lookup, which leaves the name null when the lookup does not return a string and
				// leaves it unchanged when there is no dictionary, though the event is raised in
				// every case.
				if (value == null || value == DependencyProperty.UnsetValue)
					this.DefaultBorderStyleName = null;
				else if (this.CachedResourceDictionary != null)
				{
					object rn = this.CachedResourceDictionary.LookupResourceName(value);
					this.DefaultBorderStyleName = rn as string;
				}
				RaisePropertyChangedEvent("DefaultBorderStyle");
			}
		}

		public XamlResourceFile CachedResourceFile
		{
			get
			{
				// PrimaryResourceLink already falls back to the project file, so the next line
				// matters only when that also yields null.
				IUrl u = this.PrimaryResourceLink;
				if (u == null)
					u = this.DocSet.ProjectFile.PrimaryResourceLink;

				// Same source as last time: the cached instance is kept and reloaded only if
				// TryReloadIfNeeded finds that necessary.
				if (_mCachedResourceFile != null && object.Equals(this._mCachedResourceFile.SourceUrl, u))
				{
					this._mCachedResourceFile.TryReloadIfNeeded();
					return _mCachedResourceFile;
				}

				// A new instance is stored even when the URL is null or the file is missing, so
				// this getter returns a non-null file whose content may be empty.
				_mCachedResourceFile = new XamlResourceFile();
				this._mCachedResourceFile.SourceUrl = u;

				if (u != null && u.DoesFileExist())
				{
					this._mCachedResourceFile.TryLoad(u);
					this._mCachedResourceFile.TryLoadInternal();
				}

				return _mCachedResourceFile;
			}
		}

		public ResourceDictionary CachedResourceDictionary
		{
			get
			{
				// Each access to CachedResourceFile re-resolves the link and may reload, and this
				// getter accesses it twice.
				if (this.CachedResourceFile != null)
					return this.CachedResourceFile.ResourceDictionary;
				return null;
			}
		}

		public bool AutoAppendMiniToc
		{
			// Defaults to true when the attribute is absent.
			get { return Element.GetBool("AutoAppendMiniToc", true); }
			set
			{
				Element.SetAttributeValue("AutoAppendMiniToc", value);
				RaisePropertyChangedEvent("AutoAppendMiniToc");
			}
		}

		public IUrl SuffixLink
		{
			get { return Element.GetUrl("SuffixLink", BaseFolder); }
			set
			{
				// Stored relative to BaseFolder; the getter resolves it against BaseFolder again.
				Element.SetAttributeValue("SuffixLink", Url.GetRelative(value, BaseFolder));
				RaisePropertyChangedEvent("SuffixLink");
			}
		}

		public IUrl PrefixLink
		{
			get { return Element.GetUrl("PrefixLink", BaseFolder); }
			set
			{
				Element.SetAttributeValue("PrefixLink", Url.GetRelative(value, BaseFolder));
				RaisePropertyChangedEvent("PrefixLink");
			}
		}

		/// <summary>
		/// The target's own prefix page is used only if it points at an existing file; otherwise
		/// the project file's is used, and null is returned when neither exists. Each call loads a
		/// new page and converts its links to absolute ones.
		/// </summary>
		public XamlPageFile ComputePrefix()
		{
			IUrl u = this.PrefixLink;
			if (u == null || !u.DoesFileExist())
				u = this.DocSet.ProjectFile.PrefixLink;
			if (u == null || !u.DoesFileExist())
				return null;

			var p = new XamlPageFile();
			p.Load(u);
			p.MakeAbsoluteLinks();
			return p;
		}

		/// <summary>
		/// Same fallback and loading as ComputePrefix, applied to the suffix link.
		/// </summary>
		public XamlPageFile ComputeSuffix()
		{
			IUrl u = this.SuffixLink;
			if (u == null || !u.DoesFileExist())
				u = this.DocSet.ProjectFile.SuffixLink;
			if (u == null || !u.DoesFileExist())
				return null;

			var p = new XamlPageFile();
			p.Load(u);
			p.MakeAbsoluteLinks();
			return p;
		}

		#endregion

		#region Branding

		/// <summary>
		/// Chooses the default target type from the current brand; DigitalConnect, IpConnect and
		/// any unlisted brand all get XamlHelpCompressed.
		/// </summary>
		public static TargetType BrandedDefaultType
		{
			get
			{
				switch (Branding.Name)
				{
					case Brand.SilverlightBallot: return TargetType.SilverlightBallot;
					case Brand.SilverlightQuiz: return TargetType.SilverlightQuiz;
					case Brand.SilverlightSurvey: return TargetType.SilverlightSurvey;
					case Brand.SilverlightHelp: return TargetType.SilverlightHelpCompressed;
					case Brand.DigitalConnect: return TargetType.XamlHelpCompressed;
					case Brand.IpConnect: return TargetType.XamlHelpCompressed;
					default: return TargetType.XamlHelpCompressed;
				}
			}
		}

		public string GoogleAnalyticsId
		{
			// Stored as the text of a child element rather than as an attribute.
			get { return Element.GetElementString("GoogleAnalyticsId"); }
			set
			{
				Element.SetElement("GoogleAnalyticsId", value);
				RaisePropertyChangedEvent("GoogleAnalyticsId");
			}
		}
		#endregion

		#region Accordion
		public bool UpdateSilverlightTargetApplication
		{
			get { return Element.GetBool("UpdateSilverlightTargetApplication"); }
			set
			{
				Element.SetAttributeValue("UpdateSilverlightTargetApplication", value);
				RaisePropertyChangedEvent("UpdateSilverlightTargetApplication");
			}
		}
		/// <summary>
		/// The getter resolves the attribute against BaseFolder, while the setter writes the URL as
		/// given, without converting it to a relative path.
		/// </summary>
		public IUrl SilverlightTargetApplicationLink
		{
			get { return Element.GetUrl("SilverlightTargetApplication", BaseFolder); }
			set
			{
				Element.SetAttributeValue("SilverlightTargetApplication", value);
				RaisePropertyChangedEvent("SilverlightTargetApplication");
			}
		}

		public string UISilverlightTargetApplicationLink
		{
			get { return SilverlightTargetApplicationLink.SafeToFileSystemPath(); }
			set
			{
				// Null or empty text clears the link; any other text is parsed as a Url.
				if (value.IsNull())
				{
					this.SilverlightTargetApplicationLink = null;
					return;
				}
				this.SilverlightTargetApplicationLink = new Url(value);
			}
		}

		public bool EnableAccordionTOC
		{
			// Each accordion feature flag below defaults to true when its attribute is absent.
			get { return Element.GetBool("EnableAccordionTOC", true); }
			set
			{
				Element.SetAttributeValue("EnableAccordionTOC", value);
				RaisePropertyChangedEvent("EnableAccordionTOC");
			}
		}

		public bool EnableAccordionIndex
		{
			get { return Element.GetBool("EnableAccordionIndex", true); }
			set
			{
				Element.SetAttributeValue("EnableAccordionIndex", value);
				RaisePropertyChangedEvent("EnableAccordionIndex");
			}
		}

		public bool EnableAccordionSearch
		{
			get { return Element.GetBool("EnableAccordionSearch", true); }
			set
			{
				Element.SetAttributeValue("EnableAccordionSearch", value);
				RaisePropertyChangedEvent("EnableAccordionSearch");
			}
		}

		public bool EnableAccordionFavorites
		{
			get { return Element.GetBool("EnableAccordionFavorites", true); }
			set
			{
				Element.SetAttributeValue("EnableAccordionFavorites", value);
				RaisePropertyChangedEvent("EnableAccordionFavorites");
			}

		}

		public string AccordionWidth
		{
			get
			{
				return Element.GetString("AccordionWidth");
			}
			set
			{
				Element.SetAttributeValue("AccordionWidth", value);
				RaisePropertyChangedEvent("AccordionWidth");
			}
		}
		#endregion

		public IUrl LastGeneratedOutput { get; set; }

		public IUrl BaseFolder
		{
			// Null while the item is not attached to a DocSet, as after the parameterless
			// constructor.
			get { if (this.DocSet != null) return this.DocSet.BaseFolder; return null; }
		}
		public string DocSetId
		{
			get { return Element.GetString("DocSetId"); }
			set
			{
				Element.SetAttributeValue("DocSetId", value);
				RaisePropertyChangedEvent("DocSetId");
			}
		}

		public string Name
		{
			get { return Element.GetString("Name", ""); }
			set
			{
				Element.SetAttributeValue("Name", value);
				RaisePropertyChangedEvent("Name");
			}
		}

		public TargetType TargetType
		{
			get { return Element.GetEnum<TargetType>("TargetType"); }
			set
			{
				// The enum is written as its string form; UITargetType is derived from that
				// attribute, so both notifications are raised.
				Element.SetAttributeValue("TargetType", value);
				RaisePropertyChangedEvent("TargetType");
				RaisePropertyChangedEvent("UITargetType");
			}
		}

		public string UITargetType
		{
			get
			{
				// Maps the raw attribute text to its display text, passing an empty string when
				// the attribute is missing.
				return TargetTypeUIValueCollection.Default.ToUI(Element.GetString("TargetType", ""));
			}
		}

		public DocSetType DocSetType
		{
			get
			{
				return this.TargetType.GetDocSetType();
			}
		}

		/// <summary>
		/// Computed from today's date on each read, not stored: an ExpirationDayCount of "30" gives
		/// today plus 30 days, while a value that GetIntValue turns into 0, or a negative one,
		/// gives null.
		/// </summary>
		public DateTime? EndDate
		{
			get
			{

				int days = this.ExpirationDayCount.GetIntValue(0);
				if (days > 0)
				{
					DateTime d = DateTime.Today.AddDays(days);
					return d;
				}

				return null;
			}
		}


		public bool IsUpToDate
		{
			get
			{
				return false;
			}
		}

		#region Links

		public IUrl TocLink
		{
			get { return Element.GetUrl("TocLink", BaseFolder); }
			set
			{
				Element.SetAttributeValue("TocLink", Url.GetRelative(value, BaseFolder));
			}
		}

		public IUrl ResourceLink
		{
			get { return Element.GetUrl("ResourceLink", BaseFolder); }
			set
			{
				Element.SetAttributeValue("ResourceLink", Url.GetRelative(value, BaseFolder));
			}
		}

		/// <summary>
		/// Uses the target's own ResourceLink when set, otherwise the project file's; the fallback
		/// needs a non-null DocSet.
		/// </summary>
		public IUrl PrimaryResourceLink
		{
			get
			{
				IUrl u = ResourceLink;
				if (u != null)
					return u;
				return this.DocSet.ProjectFile.PrimaryResourceLink;
			}
		}

		public IUrl OnSubmittedPage
		{
			get { return Element.GetUrl("OnSubmittedPage", BaseFolder); }
			set
			{
				Element.SetAttributeValue("OnSubmittedPage", Url.GetRelative(value, BaseFolder));
			}
		}

		public IUrl SubmitPage
		{
			get { return Element.GetUrl("SubmitPage", BaseFolder); }
			set
			{
				Element.SetAttributeValue("SubmitPage", Url.GetRelative(value, BaseFolder));
			}
		}

		public string OutputTitle
		{
			// Falls back to Name when the attribute is absent, and so does OutputName.
			get { return Element.GetString("OutputTitle", this.Name); }
			set
			{
				Element.SetAttributeValue("OutputTitle", value);
			}
		}

		public string OutputName
		{
			get { return Element.GetString("OutputName", this.Name); }
			set
			{
				Element.SetAttributeValue("OutputName", value);
			}
		}

		public IUrl OutputFolder
		{
			get
			{
				// Per-user output folder plus a subfolder named after the target, so renaming the
				// target changes where output goes; TemporaryFolder follows the same pattern.
				return DocSet.OutputPerUserFolder.AddFolder(this.Name);
			}
		}

		public IUrl TemporaryFolder
		{
			get
			{
				return DocSet.TemporaryPerUserFolder.AddFolder(this.Name);
			}
		}

		DocSetTargetOutputFile _mOutputFile;

		public DocSetTargetOutputFile OutputFile
		{
			get
			{
				// After the first access the same instance is returned; it is reloaded only when
				// its source file exists.
				if (_mOutputFile != null)
				{
					if (this._mOutputFile.SourceUrl.DoesFileExist())
						this._mOutputFile.TryReloadIfNeeded();
					return _mOutputFile;
				}
				// Created and loaded on first access.
				_mOutputFile = new DocSetTargetOutputFile(this);
				this._mOutputFile.TryLoad();
				return _mOutputFile;
			}
		}

		System.Threading.Thread _mBackgroundThread;

		public System.Threading.Thread BackgroundThread
		{
			get
			{
				// A thread that has finished is reported as null, so a non-null result means work
				// is still running; the stored reference itself is kept.
				if (_mBackgroundThread != null && !_mBackgroundThread.IsAlive)
					return null;
				return _mBackgroundThread;
			}
			set { _mBackgroundThread = value; }
		}


		/// <summary>
		/// Creates a detached target with a fresh Target element and no DocSet, so BaseFolder is
		/// null and the project-file fallbacks cannot be used.
		/// </summary>
		public TargetProjectItem()
			: base(null, new XElement("Target"))
		{
		}

		public TargetProjectItem(DocSet ed, XElement el)
			: base(ed, el)
		{
		}

		#endregion

		#region Properties



		public string TransitionDuration
		{
			get { return Element.GetString("TransitionDuration"); }
			set
			{
				Element.SetAttributeValue("TransitionDuration", value);
				RaisePropertyChangedEvent("TransitionDuration");
			}
		}

		public Transition? TransitionType
		{
			// Nullable, so a missing attribute reads as null rather than as a default enum member;
			// TransitionDirection behaves the same way.
			get { return Element.GetNullableEnum<Transition>("TransitionType"); }
			set
			{
				Element.SetAttributeValue("TransitionType", value);
				RaisePropertyChangedEvent("TransitionType");
			}
		}

		public Direction? TransitionDirection
		{
			get { return Element.GetNullableEnum<Direction>("TransitionDirection"); }
			set
			{
				Element.SetAttributeValue("TransitionDirection", value);
				RaisePropertyChangedEvent("TransitionDirection");
			}
		}

		public bool TransitionFade
		{
			get { return Element.GetBool("TransitionFade", false); }
			set
			{
				Element.SetAttributeValue("TransitionFade", value);
				RaisePropertyChangedEvent("TransitionFade");
			}
		}
		#endregion

		#region DefaultDocumentStyleName

		public string DefaultDocumentStyleName
		{
			get { return Element.GetString("DefaultDocumentStyleName"); }
			set
			{
				Element.SetAttributeValue("DefaultDocumentStyleName", value);
				RaisePropertyChangedEvent("DefaultDocumentStyleName");
			}
		}

		/// <summary>
		/// Resolves and stores the document style name through the cached resource dictionary in
		/// the same way DefaultBorderStyle does.
		/// </summary>
		public Style DefaultDocumentStyle
		{
			get
			{
				string name = this.DefaultDocumentStyleName;
				if (name.IsNull())
					return null;
				if (this.CachedResourceDictionary == null)
					return null;
				object r = this.CachedResourceDictionary.LookupResource(name);
				if (!(r is Style))
					return null;
				return r as Style;
			}
			set
			{
				if (value == null || value == DependencyProperty.UnsetValue)
					this.DefaultDocumentStyleName = null;
				else if (this.CachedResourceDictionary != null)
				{
					object rn = this.CachedResourceDictionary.LookupResourceName(value);
					this.DefaultDocumentStyleName = rn as string;
				}
				RaisePropertyChangedEvent("DefaultDocumentStyle");
			}
		}
		#endregion

		#region Fixed Participant List

		public bool UseFixedParticipantList
		{
			get { return Element.GetBool("UseFixedParticipantList"); }
			set
			{
				Element.SetAttributeValue("UseFixedParticipantList", value);
				RaisePropertyChangedEvent("UseFixedParticipantList");
			}
		}

		public string Participants
		{
			get { return Element.GetString("Participants"); }
			set
			{
				Element.SetAttributeValue("Participants", value);
				RaisePropertyChangedEvent("Participants");
			}
		}

		public StringList ParticipantList
		{
			get
			{
				// Parsed fresh on each read, so changes to the returned list persist only when it
				// is assigned back through the setter.
				StringList l = new StringList(this.Participants, StringParseMethod.SemicolonStrict);
				return l;
			}
			set { this.Participants = value.ToString(StringParseMethod.SemicolonStrict); }
		}

		public string UIParticipants
		{
			get { return ParticipantList.ToString(StringParseMethod.Legible); }
			set
			{
				// Parses the legible text and stores it through ParticipantList, so the
				// notification raised names Participants.
				var l = new StringList(value, StringParseMethod.Legible);
				ParticipantList = l;
			}
		}

		public IUrl ParticipantListLink
		{
			get { return Element.GetUrl("ParticipantListLink", this.BaseFolder); }
			set
			{
				Element.SetAttributeValue("ParticipantListLink", value);
				RaisePropertyChangedEvent("ParticipantListLink");
			}
		}

		/// <summary>
		/// Lazily yields the addresses from the linked distribution list file first and then the
		/// inline Participants; the file is loaded only when enumeration reaches it,
		/// UseFixedParticipantList is not consulted, and duplicates across the two sources are not
		/// removed.
		/// </summary>
		public IEnumerable<string> EnumerateParticipants()
		{
			if (this.ParticipantListLink != null)
			{
				DistributionListFile df = new DistributionListFile();
				df.Load(this.ParticipantListLink);
				foreach (var p in df.EnumerateEmailAddresses())
					yield return p;
			}

			StringList plist = new StringList(this.Participants, StringParseMethod.SemicolonStrict);
			foreach (var p in plist)
				yield return p;
		}
		#endregion


		#region Variable Conversion
		public BaseCompiler.VariableConversion VariableConversion
		{
			get { return Element.GetEnum<BaseCompiler.VariableConversion>("VariableConversion"); }
			set
			{
				// UIVariableConversion is derived from this attribute, so both notifications are
				// raised.
				Element.SetAttributeValue("VariableConversion", value);
				RaisePropertyChangedEvent("VariableConversion");
				RaisePropertyChangedEvent("UIVariableConversion");
			}
		}

		public string UIVariableConversion
		{
			get { return VariableConversionUIValueCollection.Default.ToUI(Element.GetString("VariableConversion", "")); }
		}
		#endregion

		#region IVariableSource Members

		/// <summary>
		/// Target-local values shadow project-level ones; the result is null when neither has the
		/// name or the target has no DocSet.
		/// </summary>
		public object LookupVariable(string name)
		{
			var result = LookupLocalVariable(name);
			if (result != null)
				return result;

			if (DocSet != null)
				return DocSet.ProjectFile.LookupVariable(name);
			return null;
		}

		public object LookupLocalVariable(string name)
		{
			var holderNode = Element.XElement("Variables");
			if (holderNode == null)
				return null;

			foreach (var vn in holderNode.XElements("Variable"))
			{
				string n = vn.GetString("Name");
				if (n.EqualsIgnoreCase(name))
				{
					// Element text is a string and is never null, so a Variable that exists with
					// empty text still ends the search and shadows the project value.
					object result = vn.Value;
					return result;
				}
			}

			return null;
		}

		/// <summary>
		/// Updates the first Variable whose name matches without regard to case, or removes it when
		/// value is null; an unmatched name gets a new Variable unless value is null, in which case
		/// nothing changes.
		/// </summary>
		public void SetLocalVariable(string name, object value)
		{
			XElement holderNode = Element.AcquireElement("Variables");
			foreach (var vn in holderNode.XElements("Variable"))
			{
				string n = vn.GetString("Name");
				if (n.EqualsIgnoreCase(name))
				{
					if (value == null)
						vn.Remove();
					else
						vn.Value = value.GetStringValue("");
					// Returning at the first match leaves any later Variable elements with the
					// same name untouched.
					return;
				}
			}

			if (value == null)
				return;

			XElement e = holderNode.AddElement("Variable");
			e.SetAttribute("Name", name);
			e.Value = value.GetStringValue("");
		}

		/// <summary>
		/// Yields a new VariableProjectItem over each project variable's element with CurrentTarget
		/// set to this target, leaving the project's own item objects unchanged.
		/// </summary>
		public IEnumerable<VariableProjectItem> EnumerateVariables()
		{
			foreach (VariableProjectItem pi in this.DocSet.ProjectFile.Variables)
			{
				VariableProjectItem pib = new VariableProjectItem(pi.DocSet, pi.Element);
				pib.CurrentTarget = this;
				yield return pib;
			}
		}

		/// <summary>
		/// Removes local Variable elements whose name has no project-level variable item and
		/// returns how many were removed; with locals A and B and only A defined in the project, B
		/// is removed and 1 is returned.
		/// </summary>
		public int FlushUnusedLocalVariables()
		{
			int result = 0;
			var holderNode = Element.XElement("Variables");
			if (holderNode == null)
				return result;
			// The snapshot taken by ToArray lets elements be removed without disturbing the
			// enumeration.
			foreach (var vn in holderNode.XElements("Variable").ToArray())
			{
				string n = vn.GetString("Name");
				if (this.DocSet.ProjectFile.LookupVariableItem(n) == null)
				{
					vn.Remove();
					result++;
				}
			}

			return result;
		}

		#endregion
	}
}
