/*
 * Manages a doc-set project kept as an XML document with a "DocSet" root that holds targets,
 * variables, conditions and link attributes, and defines the folder layout under its base folder.
 * The CreateStructure overloads and CreateDefaultStructure create folders, a target, a stylesheet,
 * topic pages and a TOC on disk. Cache rebuilds three observable collections from the XML with
 * their change handlers detached. Once the handlers are attached again, adding an item to a
 * collection appends its element to the XML, and removing one detaches it. Link properties store
 * paths as root attributes relative to BaseFolder and resolve them against it when read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary {
public class DocSetProjectFile : DocSetBaseFile, IVariableSource {
	/// <summary>
	/// Creates the Content, Content/Images and Support folders, writes a target named "My Target"
	/// and the default stylesheet, then saves. AddTarget writes only to the XML, so Cache is needed
	/// afterwards for Targets to show the new target.
	/// </summary>
	public void CreateStructure(TargetType type) {
		FileSystem.Default.CreateFolder(this.ContentFolder);
		FileSystem.Default.CreateFolder(this.ContentImagesFolder);
		FileSystem.Default.CreateFolder(this.SupportFolder);
		this.AddTarget("My Target", type);
		this.AddStylesheet();
		this.Save();
		this.Cache();
		}
	/// <summary>
	/// Writes one topic per question into Content, named and titled by the question name and built
	/// by CreateTopic. It then writes a TOC into Support that lists the topics in question order.
	/// An empty array still produces a TOC, with no entries.
	/// </summary>
	public void CreateStructure(QuestionItem[] questions, TargetType type) {
		this.CreateStructure(type);
		var topicUrlList = new IUrlList();
		foreach (var q in questions) {
			var topicUrl = this.ContentFolder.AddFile(q.Name, FileExtensions.RalrarexTopic.DefaultExtension).ToUrl();
			topicUrl.Title = q.Name;
			topicUrlList.Add(topicUrl);
			var file = this.CreateTopic(q, topicUrl, type);
			file.Save(file.SourceUrl);
			}
		{
		// The inner block lets this TOC variable reuse the name file, which the loop also
		// declares.
		var file = new DocSetTocFile();
		file.SourceUrl = this.SupportFolder.AddFile("TOC", FileExtensions.RalrarexToc.DefaultExtension);
		file.CreateStructure(topicUrlList);
		file.Save(file.SourceUrl);
		}
		this.Save();
		this.Cache();
		}
	/// <summary>
	/// Works like the question overload, but each page's FlowDocument holds only a Heading1
	/// paragraph with the topic name and a Paragraph with bracketed placeholder body text.
	/// </summary>
	public void CreateStructure(StringList topicNames, TargetType type) {
		this.CreateStructure(type);
		var topicUrlList = new IUrlList();
		foreach (var topicName in topicNames) {
			var topicUrl = this.ContentFolder.AddFile(topicName, FileExtensions.RalrarexTopic.DefaultExtension).ToUrl();
			topicUrl.Title = topicName;
			topicUrlList.Add(topicUrl);
			var file = new XamlPageFile();
			file.SourceUrl = topicUrl;
			var content = file.Root.AddElement("FlowDocument");
			var title = topicName;
			content.AddXamlParagraph("Heading1", title);
			content.AddXamlParagraph("Paragraph", "Enter body text here".Bracket());
			file.Save(file.SourceUrl);
			}
		{
		var file = new DocSetTocFile();
		file.SourceUrl = this.SupportFolder.AddFile("TOC", FileExtensions.RalrarexToc.DefaultExtension);
		file.CreateStructure(topicUrlList);
		file.Save(file.SourceUrl);
		}
		this.Save();
		this.Cache();
		}
	/// <summary>
	/// Builds a topic page that starts with a "Question" paragraph, then adds controls for the
	/// question's options. The page is turned into a live object tree by SaveToInternal, and the
	/// controls are added to its FlowDocument. UnparseInternal is called after that and before
	/// Save.
	/// </summary>
	public XamlPageFile CreateTopic(QuestionItem q, IUrl topic, TargetType type) {
		var file = new XamlPageFile();
		file.SourceUrl = topic;
		var content = file.Root.AddElement("FlowDocument");
		var question = q.Question;
		// Mandatory questions get a "* " prefix except for SilverlightBallot targets; for example,
		// a mandatory "Age?" becomes "* Age?" for any other target type.
		if (q.Mandatory && (type != TargetType.SilverlightBallot)) {
			question = "* " + question;
			}
		content.AddXamlParagraph("Question", question);
		var page = file.SaveToInternal();
		var document = page.LookupLogicalDecendent<System.Windows.Documents.FlowDocument>();
		// q.Options serves both as the option list and as the matrix columns.
		new ControlListFactory(q.OptionType, q.Options) {
			MatrixColumns = q.Options,
			MatrixQuestions = q.MatrixQuestions,
			}.AddTo(document);
		file.UnparseInternal();
		file.Save(file.SourceUrl);
		return file;
		}

	// BaseFile //

	private readonly ObservableCollection<TargetProjectItem> _mTargets = new ObservableCollection<TargetProjectItem>();

	/// <summary>
	/// The three collections mirror the Targets, Variables and Conditions sections of the XML and
	/// are refilled only by Cache.
	/// </summary>
	private readonly ObservableCollection<VariableProjectItem> _mVariables = new ObservableCollection<VariableProjectItem>();

	private readonly ObservableCollection<ConditionProjectItem> _mConditions = new ObservableCollection<ConditionProjectItem>();

	public DocSetProjectFile() {
		this.Indent = true;
		}

	/// <summary>
	/// Each target flushes its unused local variables before the base class uncaches.
	/// </summary>
	protected override void Uncache() {
		foreach (var target in this.Targets) {
			target.FlushUnusedLocalVariables();
			}
		base.Uncache();
		}

	/// <summary>
	/// Base Cache runs first so that Root is current. For each collection, the handler is detached
	/// before Clear and refill and reattached afterwards, so loading does not append the same
	/// elements to the XML again. A missing section leaves its collection empty, and this method
	/// adds no element for it.
	/// </summary>
	protected override void Cache() {
		base.Cache();
		this._mTargets.CollectionChanged -= this._mTargets_CollectionChanged;
		this._mTargets.Clear();
		var targetsRoot = this.Root.XElement("Targets");
		if (targetsRoot != null) {
			foreach (var target in targetsRoot.XElements("Target")) {
				this._mTargets.Add(new TargetProjectItem(this.DocSet, target));
				}
			}
		this._mTargets.CollectionChanged += this._mTargets_CollectionChanged;
		this._mVariables.CollectionChanged -= this._mVariables_CollectionChanged;
		this._mVariables.Clear();
		{
		var variablesRoot = this.Root.XElement("Variables");
		if (variablesRoot != null) {
			foreach (var variable in variablesRoot.XElements("Variable")) {
				this._mVariables.Add(new VariableProjectItem(this.DocSet, variable));
				}
			}
		}
		this._mVariables.CollectionChanged += this._mVariables_CollectionChanged;
		this._mConditions.CollectionChanged -= this._mConditions_CollectionChanged;
		this._mConditions.Clear();
		{
		var conditionsRoot = this.Root.XElement("Conditions");
		if (conditionsRoot != null) {
			foreach (var condition in conditionsRoot.XElements("Condition")) {
				this._mConditions.Add(new ConditionProjectItem(this.DocSet, condition));
				}
			}
		}
		this._mConditions.CollectionChanged += this._mConditions_CollectionChanged;
		}

	/// <summary>
	/// Skipped while WithinCaching &gt; 0. Clear raises a Reset with null OldItems, so clearing the
	/// collection leaves the XML unchanged. A Move lists the item as both old and new, so its
	/// element is removed and then appended last.
	/// </summary>
	private void _mTargets_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
		if (this.WithinCaching > 0) {
			return;
		}
		if (e.OldItems != null) {
			foreach (TargetProjectItem o in e.OldItems) {
				o.Element.Remove();
				}
			}
		if (e.NewItems != null) {
			foreach (TargetProjectItem o in e.NewItems) {
				// New elements go under TargetsRoot, and each item is bound to this project's
				// DocSet.
				this.TargetsRoot.Add(o.Element);
				o.DocSet = this.DocSet;
				}
			}
		}


	/// <summary>
	/// Same pattern as the targets handler, but for Variable elements under VariablesRoot.
	/// </summary>
	private void _mVariables_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
		if (this.WithinCaching > 0) {
			return;
		}
		if (e.OldItems != null) {
			foreach (VariableProjectItem o in e.OldItems) {
				o.Element.Remove();
				}
			}
		if (e.NewItems != null) {
			foreach (VariableProjectItem o in e.NewItems) {
				this.VariablesRoot.Add(o.Element);
				o.DocSet = this.DocSet;
				}
			}
		}

	/// <summary>
	/// Same pattern as the targets handler, but for Condition elements under ConditionsRoot.
	/// </summary>
	private void _mConditions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
		if (this.WithinCaching > 0) {
			return;
		}
		if (e.OldItems != null) {
			foreach (ConditionProjectItem o in e.OldItems) {
				o.Element.Remove();
				}
			}
		if (e.NewItems != null) {
			foreach (ConditionProjectItem o in e.NewItems) {
				this.ConditionsRoot.Add(o.Element);
				o.DocSet = this.DocSet;
				}
			}
		}

	/// <summary>
	/// Returns a detached item; its element joins the XML only when the item is added to Variables.
	/// </summary>
	public VariableProjectItem CreateVariable(string name, string value) {
		var e = new XElement("Variable");
		return new VariableProjectItem(this.DocSet, e) {
			Name = name,
			Value = value,
			};
		}

	/// <summary>
	/// Returns a detached item; adding it to Conditions attaches its element.
	/// </summary>
	public ConditionProjectItem CreateCondition(string name) {
		var e = new XElement("Condition");
		return new ConditionProjectItem(this.DocSet, e) {
			Name = name,
			};
		}

	/// <summary>
	/// Each call assigns a new GUID string as DocSetId, so two targets with the same name still get
	/// different ids.
	/// </summary>
	public TargetProjectItem CreateTarget(string name, TargetType type) {
		var e = new XElement("Target");
		return new TargetProjectItem(this.DocSet, e) {
			DocSetId = Guid.NewGuid().ToString(),
			Name = name,
			TargetType = type,
			};
		}

	/// <summary>
	/// Appends directly to the XML and bypasses the Targets collection, so Targets shows the new
	/// target only after the next Cache.
	/// </summary>
	public TargetProjectItem AddTarget(string name, TargetType type) {
		var targets = this.Root.AcquireElement("Targets");
		var target = CreateTarget(name, type);
		targets.Add(target.Element);
		return target;
		}

	/// <summary>
	/// Uses BrandedDefaultType and a single page named "Topic" that the TOC points to. Unlike
	/// CreateStructure, this method neither saves nor caches the project.
	/// </summary>
	public void CreateDefaultStructure() {
		FileSystem.Default.CreateFolder(this.ContentFolder);
		FileSystem.Default.CreateFolder(this.ContentImagesFolder);
		FileSystem.Default.CreateFolder(this.SupportFolder);
		this.AddTarget("My Target", TargetProjectItem.BrandedDefaultType);
		var topicUrl = this.ContentFolder.AddFile("Topic", FileExtensions.RalrarexTopic.DefaultExtension);
		this.AddStylesheet();
		var page = new XamlPageFile();
		page.SourceUrl = topicUrl;
		page.CreateDefaultStructure();
		page.Save(page.SourceUrl);
		var file = new DocSetTocFile();
		file.SourceUrl = this.SupportFolder.AddFile("TOC", FileExtensions.RalrarexToc.DefaultExtension);
		file.CreateDefaultStructure(topicUrl);
		file.Save(file.SourceUrl);
		}

	/// <summary>
	/// Copies the embedded default styles to Support/Styles; SourceUrl is assigned after the save.
	/// </summary>
	public XamlResourceFile AddStylesheet() {
		var styles = this.SupportFolder.AddFile("Styles", FileExtensions.RalrarexResource.DefaultExtension);
		var resource = new XamlResourceFile();
		var defaultStyles = new Url(@"embedded:BELRIDOR.AppLibrary/Themes/DefaultStyles.xaml");
		resource.Load(defaultStyles);
		resource.Save(styles);
		resource.SourceUrl = styles;
		return resource;
		}

	/// <summary>
	/// Saves an empty page under Support with the given name. SourceUrl is not set on the returned
	/// file.
	/// </summary>
	public XamlPageFile AddSnippet(string name) {
		var styles = this.SupportFolder.AddFile(name, FileExtensions.RalrarexSnippet.DefaultExtension);
		var file = new XamlPageFile();
		file.Save(styles);
		return file;
		}

	/// <summary>
	/// Returns null both when no variable matches and when the match has a null value;
	/// LookupVariableItem tells the two cases apart.
	/// </summary>
	public object LookupVariable(string name) {
		var item = this.LookupVariableItem(name);
		if (item != null) {
			return item.Value;
			}
		else {
			return null;
			}
		}

	/// <summary>
	/// Linear, case-insensitive search in which the first match wins when names repeat.
	/// </summary>
	public VariableProjectItem LookupVariableItem(string name) {
		foreach (var variable in this.Variables) {
			if (variable.Name.EqualsIgnoreCase(name)) {
				return variable;
				}
			}
		return null;
		}

	/// <summary>
	/// The root attributes reported through LinkAttributes. OnSubmittedPage and SubmitPage are
	/// stored the same way but are not listed.
	/// </summary>
	private static readonly string[] smDefaultLinkAttributes = new string[] {
		"TocLink",
		"ResourceLink",
		"PrefixLink",
		"SuffixLink",
		};

	public override string[] LinkAttributes {
		get { return smDefaultLinkAttributes; }
		}

	public ObservableCollection<TargetProjectItem> Targets {
		get {
			return this._mTargets;
			}
		}

	/// <summary>
	/// The first target in collection order, or null when there are none.
	/// </summary>
	public TargetProjectItem PrimaryTarget {
		get {
			return this.Targets.FirstOrDefault();
			}
		}

	/// <summary>
	/// Falls back to BrandedDefaultType when the project has no targets.
	/// </summary>
	public TargetType DefaultTargetType {
		get {
			var result = this.PrimaryTarget;
			if (result != null) {
				return result.TargetType;
				}
			return TargetProjectItem.BrandedDefaultType;
			}
		}

	/// <summary>
	/// Parent element that the targets handler appends new Target elements to.
	/// </summary>
	public XElement TargetsRoot {
		get {
			return this.Root.AcquireElement("Targets");
			}
		}

	public ObservableCollection<VariableProjectItem> Variables {
		get {
			return this._mVariables;
			}
		}

	public XElement VariablesRoot {
		get {
			return this.Root.AcquireElement("Variables");
			}
		}

	public ObservableCollection<ConditionProjectItem> Conditions {
		get {
			return this._mConditions;
			}
		}

	public XElement ConditionsRoot {
		get {
			return this.Root.AcquireElement("Conditions");
			}
		}

	/// <summary>
	/// Each folder path is computed from BaseFolder on every read rather than stored.
	/// </summary>
	public IUrl TemporaryFolder {
		get {
			return this.BaseFolder.AddFolder("Temporary");
			}
		}

	public IUrl ContentFolder {
		get {
			return this.BaseFolder.AddFolder("Content");
			}
		}

	public IUrl ContentImagesFolder {
		get {
			return this.ContentFolder.AddFolder("Images");
			}
		}

	public IUrl SupportFolder {
		get {
			return this.BaseFolder.AddFolder("Support");
			}
		}

	public IUrl OutputFolder {
		get {
			return this.BaseFolder.AddFolder("Output");
			}
		}

	/// <summary>
	/// Separates output by the current OS user name, for example Output/&lt;user name&gt;.
	/// </summary>
	public IUrl OutputPerUserFolder {
		get {
			return this.OutputFolder.AddFolder(System.Environment.UserName);
			}
		}

	public IUrl TemporaryPerUserFolder {
		get {
			return this.TemporaryFolder.AddFolder(System.Environment.UserName);
			}
		}

	/// <summary>
	/// Stored relative to BaseFolder and resolved against it on read, so the project folder can
	/// move without rewriting the link.
	/// </summary>
	public IUrl ResourceLink {
		get {
			return this.Root.GetUrl("ResourceLink", this.BaseFolder);
			}
		set {
			this.Root.SetAttributeValue("ResourceLink", Url.GetRelative(value, this.BaseFolder));
			}
		}

	/// <summary>
	/// An explicit ResourceLink wins; otherwise the doc set searches for a primary resource file.
	/// </summary>
	public IUrl PrimaryResourceLink {
		get {
			var link = this.ResourceLink;
			if (link != null) {
				return link;
				}
			// else
			return this.DocSet.FindPrimaryResourceFile();
			}
		}

	/// <summary>
	/// The getter returns null only when neither an explicit link nor the search finds a file.
	/// </summary>
	public DocSetUIEntry PrimaryResource {
		get {
			var link = this.PrimaryResourceLink;
			if (link == null) {
				return null;
				}
			return this.DocSet.GetUIEntry(link);
			}
		set {
			if (value == this.PrimaryResource) {
				return;
				}
			// The previous entry is captured before the link changes, so that both the old and the
			// new entry raise IsDefault and IsUIDefault.
			DocSetUIEntry previous = this.PrimaryResource;
			if (value != null) {
				this.ResourceLink = value.Url;
				}
			else {
				this.ResourceLink = null;
				}
			if (value != null) {
				value.RaisePropertyChangedEvent("IsDefault");
				value.RaisePropertyChangedEvent("IsUIDefault");
				}
			if (previous != null) {
				previous.RaisePropertyChangedEvent("IsDefault");
				previous.RaisePropertyChangedEvent("IsUIDefault");
				}
			}
		}

	/// <summary>
	/// Relative-path attribute, stored the same way as ResourceLink.
	/// </summary>
	public IUrl TocLink {
		get {
			return this.Root.GetUrl("TocLink", this.BaseFolder);
			}
		set {
			this.Root.SetAttributeValue("TocLink", Url.GetRelative(value, this.BaseFolder));
			}
		}

	/// <summary>
	/// An explicit TocLink wins; otherwise the doc set searches for a primary TOC file.
	/// </summary>
	public IUrl PrimaryTocLink {
		get {
			var link = this.TocLink;
			if (link != null) {
				return link;
				}
			// else
			return this.DocSet.FindPrimaryTocFile();
			}
		}

	/// <summary>
	/// Follows the same pattern as PrimaryResource, but drives TocLink.
	/// </summary>
	public DocSetUIEntry PrimaryToc {
		get {
			var link = this.PrimaryTocLink;
			if (link == null) {
				return null;
				}
			return this.DocSet.GetUIEntry(link);
			}
		set {
			if (value == this.PrimaryToc) {
				return;
				}
			DocSetUIEntry previous = this.PrimaryToc;
			if (value != null) {
				this.TocLink = value.Url;
				}
			else {
				this.TocLink = null;
				}
			if (value != null) {
				value.RaisePropertyChangedEvent("IsDefault");
				value.RaisePropertyChangedEvent("IsUIDefault");
				}
			if (previous != null) {
				previous.RaisePropertyChangedEvent("IsDefault");
				previous.RaisePropertyChangedEvent("IsUIDefault");
				}
			}
		}

	/// <summary>
	/// Relative-path attribute, stored like the other link properties.
	/// </summary>
	public IUrl OnSubmittedPage {
		get {
			return this.Root.GetUrl("OnSubmittedPage", this.BaseFolder);
			}
		set {
			this.Root.SetAttributeValue("OnSubmittedPage", Url.GetRelative(value, this.BaseFolder));
			}
		}

	public IUrl SubmitPage {
		get {
			return this.Root.GetUrl("SubmitPage", this.BaseFolder);
			}
		set {
			this.Root.SetAttributeValue("SubmitPage", Url.GetRelative(value, this.BaseFolder));
			}
		}

	public IUrl PrefixLink {
		get {
			return this.Root.GetUrl("PrefixLink", this.BaseFolder);
			}
		set {
			this.Root.SetAttributeValue("PrefixLink", Url.GetRelative(value, this.BaseFolder));
			}
		}

	public IUrl SuffixLink {
		get {
			return this.Root.GetUrl("SuffixLink", this.BaseFolder);
			}
		set {
			this.Root.SetAttributeValue("SuffixLink", Url.GetRelative(value, this.BaseFolder));
			}
		}

	#region Base File Overrides

	/// <summary>
	/// Element name for the project document's root.
	/// </summary>
	public override string RootTag {
		get {
			return "DocSet";
			}
		}

	#endregion

	}
}
