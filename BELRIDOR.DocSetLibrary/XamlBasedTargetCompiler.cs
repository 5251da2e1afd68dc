/*
 * Compiles the XAML topics of a documentation set into a XAML-based help output. The TOC pass
 * merges flagged entries into combined pages and records each entry's direct children for
 * mini-TOCs, and survey, quiz and ballot targets get submit pages. The first topic pass copies
 * images and wraps each page with prefix, mini-TOC and suffix sections, then compiles variables,
 * patches form controls and applies chrome. The second pass rewrites links and adds previous/next
 * sequence metadata, and FinalizeOutput builds the search, index and alias databases and saves the
 * help system file. MiniTocMap, LastRealTopic, OutputResourceFile, TocSequence and the maps from
 * source to output paths pass state between these steps, so a step only sees what earlier steps
 * have filled in.
 */
namespace BELRIDOR.DocSetLibrary
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Xml.Linq;
	using BELRIDOR.AppLibrary;
	using BELRIDOR.FoundationLibrary;

	public abstract class XamlBasedTargetCompiler : TargetCompiler
	{
		/// <summary>
		/// Maps each distinct question text to its index; kept for the whole compiler instance, so
		/// the same text on different pages gets the same QuestionIndex.
		/// </summary>
		private Dictionary<string, int> _mQuestionIndeces = new Dictionary<string, int>();
		/// <summary>
		/// Next index to hand out; starts at zero and only increases.
		/// </summary>
		private int _mNextQuestionIndex;

		public XamlBasedTargetCompiler()
			: base()
		{
		}

		protected override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Images in this pass are copied as they are, and the target is recorded as an output
		/// file.
		/// </summary>
		protected override void PreprocessImage(IUrl source, IUrl target)
		{
			FileSystem.Default.CopyFile(source, target);

			OutputFiles.Add(target);
		}

		protected override void PreprocessTopic(IUrl source, IUrl target)
		{
			var file = new XamlPageFile();

			file.Load(source);
			// Links are made absolute against the source page, so they still resolve after the
			// content moves; ProcessTopic later makes them relative to the output path.
			file.MakeAbsoluteLinks(source);

			XamlPageFile prefix = Target.ComputePrefix();
			XamlPageFile suffix = Target.ComputeSuffix();

			// Prefix and suffix are only inserted when both the page and the prefix or suffix file
			// contain a FlowDocument.
			XElement thisdoc = file.Root.XDescendant("FlowDocument");

			if (prefix != null && thisdoc != null)
			{
				XElement newdoc = prefix.Root.XDescendant("FlowDocument");

				if (newdoc != null)
				{
					// The prefix becomes the first child Section, styled PrefixSection. Elements
					// are cloned so the shared prefix document is not changed and can be reused
					// for the next topic.
					XElement prefixSection = thisdoc.PrependElement("Section");
					prefixSection.SetXamlStyleName("PrefixSection");

					foreach (XElement element in newdoc.Elements())
					{
						prefixSection.Add(element.XmlClone());
					}
				}
			}


			// For survey-like targets, the last real topic gets a submit button. LastRealTopic is
			// set by ProcessToc from the last link of the output TOC.
			if (Target.TargetType.IsSurvey() || Target.TargetType == TargetType.SilverlightQuiz || Target.TargetType == TargetType.SilverlightBallot)
			{
				if (target.Equals(LastRealTopic))
				{
					PrepareLastSurveyTopic(file);
				}
			}

			if (Target.AutoAppendMiniToc)
			{
				IUrlList minitoc;
				// MiniTocMap is filled by MergeTopics for TOC entries with child entries; each
				// child becomes a Paragraph holding a Hyperlink with a Run carrying the child's
				// title.
				if (MiniTocMap.TryGetValue(source, out minitoc))
				{
					XElement newdoc = thisdoc.AddElement("Section");
					newdoc.SetXamlStyleName("MiniTocSection");

					foreach (IUrl tocentry in minitoc)
					{
						XElement xpara = newdoc.AddElement("Paragraph");
						xpara.SetXamlStyleName("MiniTocParagraph");
						XElement xlink = xpara.AddElement("Hyperlink");
						xlink.SetXamlStyleName("MiniTocHyperlink");

						IUrl url = tocentry;
						xlink.SetAttributeValue("NavigateUri", url);

						XElement xrun = xlink.AddElement("Run");
						xrun.Value = tocentry.Title;
					}
				}
			}

			// The suffix is appended after the mini-TOC, so the page order becomes prefix, body,
			// mini-TOC, suffix.
			if (suffix != null && thisdoc != null)
			{
				XElement newdoc = suffix.Root.XDescendant("FlowDocument");

				if (newdoc != null)
				{
					XElement suffixSection = thisdoc.AddElement("Section");
					suffixSection.SetXamlStyleName("SuffixSection");

					foreach (XElement element in newdoc.Elements())
					{
						suffixSection.Add(element.XmlClone());
					}
				}
			}

			// Compiling after the prefix, suffix and mini-TOC are inserted means the target's
			// variables are also resolved inside that inserted content.
			DocumentCompiler compiler = new BELRIDOR.FoundationLibrary.DocumentCompiler(new IVariableSource[] { this.Target });
			compiler.Conversion = Target.VariableConversion;
			compiler.Mode = BaseCompiler.CompileMode.PreserveConditionals;
			compiler.ExcludeConditions = this.Target.ExcludeConditions;
			compiler.Compile(file);

			// Controls are patched after compiling, so controls from the inserted prefix and
			// suffix also receive names and question metadata.
			this.PatchControls(file);

			foreach (XElement element in file.EnumrateLinkedElements())
			{
				if (element.Name.LocalName == "Image")
				{
					string imageSourceAttribute = element.GetString("Source");
					// Source values starting with "{" are XAML markup extensions, not file paths,
					// so they are skipped. Missing files are also left untouched.
					if (!imageSourceAttribute.IsNull() && !imageSourceAttribute.StartsWith("{"))
					{
						IUrl imageUrl = new Url(imageSourceAttribute);
						IUrl resolvedImageUrl = imageUrl.ToResolved(source);
						if (resolvedImageUrl.DoesFileExist())
						{
							IUrl newImageUrl = this.ProcessImage(imageUrl);
							// The Source attribute is only rewritten when ProcessImage returns a
							// different URL.
							if (!newImageUrl.Equals(imageUrl))
							{
								element.SetAttribute("Source", newImageUrl.ToString());
							}
						}
					}
				}
			}

			string documentStyle = thisdoc.GetXamlStyleName();
			// An empty style name, or one beginning with "x:", is replaced by the target's default
			// document style.
			if (documentStyle.IsNull() || documentStyle.StartsWith("x:"))
			{
				thisdoc.SetXamlStyleName(this.Target.DefaultDocumentStyleName);
			}

			#region apply the CHROMESTYLE
			/////////////////////////////
			FlowDocument newChildFlowDocument = file.SaveToFlowDocument();
			// Merging the shared dictionary lets the default border style below be found among the
			// compiled styles.
			if (this.OutputResourceFile != null)
			{
				newChildFlowDocument.Resources.MergedDictionaries.Add(this.OutputResourceFile.ResourceDictionary);
			}
			newChildFlowDocument.SerializeCustomProperties(SerializationLoop.StartingSelf);
			// A chrome style already set on the document takes precedence; otherwise the target's
			// default border style is used if the resources hold a Style under that name.
			if (ChromeProperties.GetChromeStyle(newChildFlowDocument) == null)
			{
				Style resource = newChildFlowDocument.Resources.LookupResource(this.Target.DefaultBorderStyleName) as Style;
				if (resource != null)
				{
					ChromeProperties.SetChromeStyle(newChildFlowDocument, resource);
				}
			}
			newChildFlowDocument.CompileDocument();
			ChromeFactory newFactory = new ChromeFactory(newChildFlowDocument);
			DependencyObject chromedObject = newFactory.Generate();
			// When the factory wraps the document in a new object, the wrapper becomes the page
			// content, and transition properties are copied from the flow document so they stay on
			// the new content.
			if (chromedObject != newChildFlowDocument)
			{
				file.LoadInternal();

				file.Content.Content = chromedObject;
				file.Content.CopyPropertyGroupFrom(typeof(TransitionProperties), newChildFlowDocument);
				file.Content.SerializeCustomProperties(SerializationLoop.StartingChildren);
				// If we generated a new top level object, then we have to reserialize the flow document as the document root instead.
				file.UnparseInternal();
			}
			#endregion
			file.Save(target);
			OutputFiles.Add(target);
			// OutputTopicFiles is the list that BuildSearchAndIndexDatabases later reloads and
			// indexes.
			OutputTopicFiles.Add(target);
		}

		protected virtual IUrl ProcessImage(IUrl source)
		{
			// The output path keeps only the file name, placed in the content folder. An image
			// already at that path is not copied again, so one copy serves every topic that uses
			// that name.
			IUrl output = this.GenerateOutputName(source);
			if (!output.DoesFileExist())
			{
				FileSystem.Default.CopyFile(source, output);
				OutputFiles.Add(output);
			}
			return output;
		}

		/// <summary>
		/// Second pass, run on the page already written by PreprocessTopic rather than on the
		/// source.
		/// </summary>
		protected override void ProcessTopic(IUrl target)
		{
			#region load and adjust produced file
			XamlPageFile file = new XamlPageFile();
			file.Load(target);

			// When the page has no title, the text of its first heading is used if one exists.
			if (file.Title.IsNull())
			{
				XElement element = file.FindFirstHeading();
				if (element != null)
				{
					file.Title = element.Value;
				}
			}

			TopicPropertyHolder packager = new TopicPropertyHolder(file.MetaRoot);

			// Do this BEFORE resetting the meta element!
			if (packager.TopicID != null)
			{
				// Keyed by the page's SourceUrl; BuildAliasDatabase turns this map into the alias
				// file.
				this.Output2TopicIdMap[file.SourceUrl] = (string)packager.TopicID;
			}

			// All meta content is dropped, so only the sequence attributes added below remain in
			// it.
			file.MetaRoot.RemoveAll();

			// Source links are first mapped to output paths, including topics redirected to merged
			// pages, and then made relative to this page.
			file.PatchLinks(this.Source2OutputFileMap);
			file.MakeRelativeLinks(target);

			// The index stays -1 when there is no sequence or the page is not in it, and then no
			// sequence metadata is written.
			int tocindex = -1;
			if (this.TocSequence != null)
			{
				tocindex = this.TocSequence.IndexOf(target);
			}

			// Example with a sequence of 3: index 0 gets Next only, index 1 gets both Previous and
			// Next, and index 2 gets Previous only. SequenceLength is 3 for all of them.
			if (tocindex > -1)
			{
				file.MetaRoot.SetAttribute("ralrarex:SequenceIndex", tocindex);
				file.MetaRoot.SetAttribute("ralrarex:SequenceLength", this.TocSequence.Count);
				if (tocindex > 0)
				{
					IUrl prev = this.TocSequence[tocindex - 1];
					file.MetaRoot.SetAttribute("ralrarex:Previous", prev.ToRelativeRoot(this.OutputFolder).ToString());
				}
				if (tocindex < this.TocSequence.Count - 1)
				{
					IUrl next = this.TocSequence[tocindex + 1];
					file.MetaRoot.SetAttribute("ralrarex:Next", next.ToRelativeRoot(this.OutputFolder).ToString());
				}
			}

			// StylesLink was set by CompileResourceDictionary.
			file.SetResourceDictionaryLink(this.HelpSystemFile.StylesLink);
			#endregion

			PostprocessTopic(file);
		}

		/// <summary>
		/// Hook for subclasses; the default saves the page in place.
		/// </summary>
		protected virtual void PostprocessTopic(XamlPageFile file)
		{
			file.Save();
		}

		protected override IUrl GenerateOutputName(IUrl source)
		{
			IUrl folder = this.OutputContentFolder;
			string customextension = null;

			// TOC files go to the data folder with an "xml" extension; every other file goes to
			// the content folder under its own name.
			if (source.HasExtensionIn(FileExtensions.RalrarexToc.Extensions))
			{
				folder = this.OutputDataFolder;
				customextension = "xml";
			}

			IUrl result = folder.AddFile(source.Name);
			if (customextension != null)
			{
				result = result.ToExtension(customextension);
			}
			else if (result.Extension != "xaml" && result.Extension.StartsWith("xaml"))
			{
				result = result.ToExtension("xaml");
			}

			return result;
		}

		protected override void BeforeTopicProcessed()
		{
			// The stylesheet is compiled here so that OutputResourceFile is available when
			// PreprocessTopic merges it.
			this.CompileResourceDictionary();
		}

		protected override void FinalizeOutput()
		{
			#region build indices and databases
			////////////////////////
			this.HelpSystemFile.EnableAccordionFavorites = Target.EnableAccordionFavorites;
			this.HelpSystemFile.EnableAccordionSearch = Target.EnableAccordionSearch;
			this.HelpSystemFile.EnableAccordionTOC = Target.EnableAccordionTOC;
			this.HelpSystemFile.EnableAccordionIndex = Target.EnableAccordionIndex;
			this.HelpSystemFile.AccordionWidth = Target.AccordionWidth;
			this.HelpSystemFile.GoogleAnalyticsId = Target.GoogleAnalyticsId;

			// A transition factory is only attached when the target defines a transition type.
			if (Target.TransitionType.HasValue)
			{
				var anifac = new AnimationFactory(Target.Element);
				this.HelpSystemFile.DefaultTransition = anifac;
			}

			this.ComputeDefaultTopic();
			this.BuildSearchAndIndexDatabases();
			this.BuildAliasDatabase();

			// This check runs after the databases are built, so an index accordion with no entries
			// is turned off before the help system file is saved.
			if (Target.EnableAccordionIndex && !IndexDatabaseFile.HasEntries)
			{
				ExecContext.LogStandardLine("Found no index data: excluding the Index Accordion item");
				this.HelpSystemFile.EnableAccordionIndex = false;
			}

			// Generate help system!
			/////////////////////////
			ExecContext.LogStandardLine("Saving output data file: {0}".Ellipses(), this.HelpSystemFile.SourceUrl.ToUIString());
			// Links are made relative just before saving, so the file refers to its outputs
			// relative to its own location.
			this.HelpSystemFile.MakeRelativeLinks();
			this.HelpSystemFile.SingleFileOutput = SingleFileOutput;
			this.HelpSystemFile.Save();

			OutputFiles.Add(this.HelpSystemFile.SourceUrl);
			#endregion
		}

		/// <summary>
		/// Picks the first TOC link that points to a XAML page. With no TOC, or no such link,
		/// DefaultTopicLink keeps its earlier value.
		/// </summary>
		protected void ComputeDefaultTopic()
		{
			IUrl target = null;

			if (this.OutputToc != null)
			{
				foreach (XElement element in this.OutputToc.EnumrateLinkedElements())
				{
					IUrl link = element.GetResolvedUrl("NavigateUri", this.OutputToc.SourceUrl);
					if (link != null && link.HasExtensionIn(FileExtensions.Xaml.Extensions))
					{
						target = link;
						break;
					}
				}
			}

			if (target != null)
			{
				this.HelpSystemFile.DefaultTopicLink = target;
			}
		}

		protected void CompileResourceDictionary()
		{
			#region compile global resource dictionary
			//////////////////////////////////////////
			this.ExecContext.LogStandardLine("Generating the shared resource dictionary (stylesheet)".Ellipses());

			// The stylesheet path is fixed, and StylesLink is assigned before the dictionary is
			// computed.
			IUrl stylesheet = this.OutputContentFolder.AddFile("_CompiledStyles.xaml");
			this.HelpSystemFile.StylesLink = stylesheet;

			this.OutputResourceFile = this.Target.DocSet.ComputeSharedResourceDictionary();
			if (this.OutputResourceFile != null)
			{
				this.OutputResourceFile.ResourceDictionary.ExpandLinked();

				this.OutputResourceFile.MetaRoot.RemoveAll();
				this.OutputResourceFile.SaveInternal(true);

				// The dictionary is saved to StylesLink and only recorded as an output when a
				// shared dictionary was produced.
				this.OutputResourceFile.Save(HelpSystemFile.StylesLink);

				this.OutputFiles.Add(this.HelpSystemFile.StylesLink);
			}
			#endregion
		}

		protected void BuildSearchAndIndexDatabases()
		{
			#region build indices and databases
			///////////////////////////////////

			// Generate Index and Search Databases!

			ExecContext.LogStandardLine("Generating search database".Ellipses());
			FileIndexer indexer = new FileIndexer();
			indexer.ExecContext = this.ExecContext;
			indexer.SearchDatabase = this.SearchDatabaseFile;

			// Each finished topic is reloaded from disk and fed to the search indexer under its
			// own URL.
			foreach (IUrl url in OutputTopicFiles)
			{
				var xf = new XamlPageFile();
				xf.Load(url);

				indexer.SetCurrentFile(url);
				indexer.ProcessXamlElement(xf.Root);

				// A topic is saved again only when index keywords were extracted from it.
				int count = ExtractIndexKeywords(xf);
				if (count > 0)
				{
					xf.Save();
				}
			}

			SearchDatabaseFile.Save();
			OutputFiles.Add(SearchDatabaseFile.SourceUrl);

			IndexDatabaseFile.Save();
			OutputFiles.Add(IndexDatabaseFile.SourceUrl);
			#endregion
		}

		protected void BuildAliasDatabase()
		{
			#region build alias database
			/////////////////////////////
			this.ExecContext.LogStandardLine("Generating Alias (CSH ID / Topic ID) database".Ellipses());

			IUrl apath = OutputDataFolder.AddFile("AliasDatabase.xml");
			var aliasfile = new XamlHelpAliasHelpSystemFile();
			aliasfile.SourceUrl = apath;

			this.HelpSystemFile.AliasFileLink = apath;

			// Builds the topic ID to output URL map. owner looks up the source path of the output
			// page, which is used in the duplicate message.
			foreach (var kvp in Output2TopicIdMap)
			{
				string topicid = kvp.Value;
				IUrl targeturl = kvp.Key;
				IUrl owner = targeturl;

				Output2SourceFileMap.TryGetValue(targeturl, out owner);

				// For a duplicate ID with a known owner, an error naming both source topics is
				// logged and the first topic keeps the ID. When owner is null, the later entry
				// overwrites the earlier one.
				if (aliasfile.Map.ContainsKey(topicid) && owner != null)
				{
					IUrl url = new Url(aliasfile.Map[topicid]);
					var sourceowner = Output2SourceFileMap[url];

					ExecContext.LogException("Topic {0} defines the topic id {1} which already is used by topic {2}",
						owner.ToRelativeFileSystemPath(DocSet.BaseFolder).Quote(),
						topicid.Quote(),
						sourceowner.ToRelativeFileSystemPath(DocSet.BaseFolder).Quote());
				}
				else
				{
					aliasfile.Map[topicid] = targeturl;
				}
			}

			aliasfile.Save();

			OutputFiles.Add(aliasfile.SourceUrl);
			#endregion
		}

		/// <summary>
		/// Walks every element in document order. Each Question- or Heading-styled element with
		/// text starts a new group, and the controls after it get their question text from the
		/// question, then the heading, then the group name. Example: heading "A" then a radio
		/// button gives "A"; a question "Q1" then a radio button gives "Q1"; a later heading "B"
		/// still gives "Q1", because the question text is not empty.
		/// </summary>
		protected void PatchControls(XamlPageFile file)
		{
			string group = this.GetNextGroupName();
			string question = "";
			string heading = "";

			foreach (XElement e in file.Root.Descendants())
			{
				string style = e.GetXamlStyleName();
				string name = e.GetString("Name");

				if (style != null && style.StartsWith("Question") && !e.Value.IsNull())
				{
					group = this.GetNextGroupName();
					question = e.Value;
				}
				else if (style != null && style.StartsWith("Heading") && !e.Value.IsNull())
				{
					group = this.GetNextGroupName();
					heading = e.Value;
				}
				else
				{
					string rootquestion = question;
					if (rootquestion.IsNull())
					{
						rootquestion = heading;
					}
					if (rootquestion.IsNull())
					{
						rootquestion = group;
					}
					if (e.Name.LocalName == "RadioButton")
					{
						// Radio buttons that follow the same question share this group, which
						// makes them mutually exclusive.
						string thegroup = group;

						AssureName(e);

						string val = e.GetExtendedProperty("Value");
						if (val.IsNull())
						{
							val = e.Value;
						}

						// A MatrixColumn value replaces the value taken from Value or from the
						// text.
						string gridvalue = e.GetExtendedProperty("MatrixColumn");
						if (!gridvalue.IsNull())
						{
							val = gridvalue;
						}

						e.SetExtendedProperty("Value", val);

						// MatrixQuestion sets GroupName, overriding an existing one; otherwise an
						// existing GroupName is kept and the current group is only the fallback.
						string gridquestion = e.GetExtendedProperty("MatrixQuestion");
						if (!gridquestion.IsNull())
						{
							thegroup = gridquestion;
							e.SetAttributeValue("GroupName", thegroup);
						}

						string gn = e.GetString("GroupName");
						if (gn.IsNull())
						{
							e.SetAttributeValue("GroupName", thegroup);
						}

						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "CheckBox")
					{
						AssureName(e);

						string val = e.GetExtendedProperty("Value");
						if (val.IsNull())
						{
							val = e.Value;
						}

						string gridvalue = e.GetExtendedProperty("MatrixColumn");
						if (!gridvalue.IsNull())
						{
							val = gridvalue;
						}

						e.SetExtendedProperty("Value", val);
						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "TextBox")
					{
						AssureName(e);
						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "ComboBox")
					{
						AssureName(e);
						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "ListBox")
					{
						AssureName(e);
						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "Slider")
					{
						AssureName(e);
						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "ComboBoxItem")
					{
						AssureName(e);

						string val = e.GetExtendedProperty("Value");
						// Only null falls back to the text here, so an empty Value is kept, unlike
						// in the RadioButton and CheckBox branches.
						if (val == null)
						{
							val = e.Value;
						}
						e.SetExtendedProperty("Value", val);
						CompileQuestion(e, rootquestion);
					}
					else if (e.Name.LocalName == "ListBoxItem")
					{
						AssureName(e);

						string val = e.GetExtendedProperty("Value");
						if (val == null)
						{
							val = e.Value;
						}
						e.SetExtendedProperty("Value", val);
						CompileQuestion(e, rootquestion);
					}
				}
			}
		}

		/// <summary>
		/// Example: "Q1" gives 0, "Q2" gives 1, and "Q1" again gives 0.
		/// </summary>
		private int GetQuestionIndex(string question)
		{
			int result;

			if (this._mQuestionIndeces.TryGetValue(question, out result))
			{
				return result;
			}

			int index = _mNextQuestionIndex++;
			this._mQuestionIndeces[question] = index;
			return index;
		}

		private void CompileQuestion(XElement e, string question)
		{
			string qstr = question;

			// Every control is marked mandatory on ballot targets, or when the target requires all
			// questions.
			if (Target.TargetType == TargetType.SilverlightBallot || this.Target.AllQuestionsAreMandatory)
			{
				e.SetExtendedProperty("Mandatory", true);
			}

			e.SetExtendedProperty("Question", qstr);

			string grid = e.GetExtendedProperty("MatrixQuestion");
			// Example: question "Rate us" with MatrixQuestion "Speed" becomes "Rate us / Speed",
			// and that combined text is stored as both Question and RootQuestion and used for the
			// index. An empty MatrixQuestion still appends " / ".
			if (grid != null)
			{
				qstr = question = question + " / " + grid;

				e.SetExtendedProperty("RootQuestion", question);
				e.SetExtendedProperty("Question", qstr);
			}

			e.SetExtendedProperty("QuestionIndex", GetQuestionIndex(qstr));
		}

		/// <summary>
		/// Gives the element a generated XAML Name when it has none, then copies the XAML name into
		/// the extended Name when that is empty.
		/// </summary>
		private void AssureName(XElement e)
		{
			string name = e.GetString("Name");
			if (name.IsNull())
			{
				name = this.GetNextName();
				e.SetAttributeValue("Name", name);
			}
			string exname = e.GetExtendedProperty("Name");
			if (exname.IsNull())
			{
				exname = name;
				e.SetExtendedProperty("Name", exname);
			}
		}

		protected override void ProcessToc()
		{
			// The target's TOC takes precedence over the project's primary TOC. With neither,
			// OutputToc and TocSequence are not assigned here.
			IUrl toclink = this.Target.TocLink;
			if (toclink == null)
			{
				toclink = this.Target.DocSet.ProjectFile.PrimaryTocLink;
			}

			if (toclink == null)
			{
				ExecContext.LogWarningLine("Project has no TOC");
				return;
			}

			IUrl toctarget = this.GenerateOutputPath(toclink);

			HelpSystemFile.TocLink = toctarget;

			this.ExecContext.LogStandardLine("Generating output TOC: {0}".Ellipses(), toctarget.ToUIString());

			this.OutputToc = new DocSetTocFile();
			this.OutputToc.Load(toclink);
			this.OutputToc.MakeAbsoluteLinks(toclink);

			// Merging runs before PatchLinks, so the links to merged pages and their
			// Source2OutputFileMap entries exist when links are rewritten.
			MergeTopics(this.OutputToc);

			this.OutputToc.PatchLinks(this.Source2OutputFileMap);
			this.OutputToc.MakeRelativeLinks(toctarget);
			this.OutputToc.SourceUrl = toctarget;
			this.OutputToc.Save(toctarget);

			this.OutputFiles.Add(toctarget);

			// The order of links in the output TOC defines the previous/next sequence used by
			// ProcessTopic.
			this.TocSequence = new IUrlList(this.OutputToc.EnumerateLinks());

			if (this.Target.TargetType.IsSurvey() || this.Target.TargetType == TargetType.SilverlightQuiz || this.Target.TargetType == TargetType.SilverlightBallot)
			{
				// LastRealTopic is read before the submit page is appended, so it is the last TOC
				// topic, and that topic then gets a Next link to the submit page.
				LastRealTopic = this.TocSequence.LastOrDefault();
				GenerateSurveyPages();

				TocSequence.Add(OutputSubmitPage);
			}
		}

		protected void MergeTopics(DocSetTocFile toc)
		{
			List<XElement> list = toc.Root.XDescendants("TocEntry").ToList();
			// Reversed document order visits child entries before their ancestors, so each child's
			// mini-TOC entry is recorded before a merging ancestor removes it.
			list.Reverse();
			foreach (XElement entry in list)
			{
				if (entry.Parent != null)
				{
					XElement[] children = entry.XElements("TocEntry").ToArray();
					if (children.Length > 0)
					{
						var srcurl = entry.GetUrl("NavigateUri", toc.BaseFolder);
						IUrlList links = new IUrlList();
						foreach (XElement childentry in children)
						{
							Url url = childentry.GetUrl("NavigateUri", toc.BaseFolder).ToUrl();
							url.Title = childentry.GetString("Title");
							links.Add(url);
						}
						// Keyed by the entry's URL resolved against the TOC folder; lists only the
						// direct child entries, each carrying its Title.
						MiniTocMap[srcurl] = links;
					}

					TocTreeEditorItem tte = new TocTreeEditorItem(entry);

					if (tte.MergeIntoOneTopic)
					{
						XElement[] decendants = entry.XDescendants("TocEntry").ToArray();
						if (decendants.Length != 0)
						{
							XamlPageFile file = new XamlPageFile();
							file.CreateDefaultFlowDocument();
							file.Title = entry.GetString("Title");

							// The cast to uint keeps a negative hash code from adding a minus
							// sign; for example, -5 becomes 4294967291.
							file.SourceUrl = OutputContentFolder.AddFile("Merged_" + ((uint)tte.GetHashCode()).ToString(), "xaml");
							file.SaveToInternal();
							FlowDocument newdoc = file.Content.LookupLogicalDecendent<FlowDocument>();

							this.Topic2OutputFileMap[file.SourceUrl] = file.SourceUrl;

							IUrl osrcurl = entry.GetUrl("NavigateUri", toc.BaseFolder);
							// The entry's own topic comes first, then each descendant in document
							// order. Each one is redirected to the merged page, and descendants
							// with a link are removed from the TOC.
							if (!osrcurl.IsNull())
							{
								AppendTopic(newdoc, osrcurl);
								this.MergedTopicsMap[osrcurl] = file.SourceUrl;
								this.Source2OutputFileMap[osrcurl] = file.SourceUrl;
							}

							foreach (XElement child in decendants)
							{
								IUrl subsrcurl = child.GetUrl("NavigateUri", toc.BaseFolder);
								if (!subsrcurl.IsNull())
								{
									AppendTopic(newdoc, subsrcurl);
									this.MergedTopicsMap[subsrcurl] = file.SourceUrl;
									this.Source2OutputFileMap[subsrcurl] = file.SourceUrl;
									child.Remove();
								}
							}

							file.UnparseInternal();
							// Links are made absolute as if the merged page were stored in the
							// documentation set's content folder.
							file.MakeAbsoluteLinks(this.DocSet.ContentFolder.AddFile(file.SourceUrl.Name));
							file.Save();

							// The entry now points to the merged page, so PatchLinks and the
							// mini-TOC use it.
							entry.SetAttribute("NavigateUri", file.SourceUrl);
						}
					}
				}
			}
		}

		/// <summary>
		/// Clones every block of the topic's FlowDocument into a new MergedSection at the end of
		/// newdoc. A topic without a FlowDocument adds nothing.
		/// </summary>
		protected void AppendTopic(FlowDocument newdoc, IUrl url)
		{
			this.ExecContext.LogStandardLine("Merging TOC link {0}".Ellipses(), url.ToUIString());

			XamlPageFile file = new XamlPageFile();
			file.Load(url);
			file.MakeAbsoluteLinks();

			file.TryLoadInternal();

			FlowDocument thatdoc = file.Content.LookupLogicalDecendent<FlowDocument>();
			if (thatdoc != null)
			{
				Section newSection = new Section();
				newdoc.Blocks.Add(newSection);
				newSection.SetStyleReference("MergedSection");

				foreach (Block sourceblock in thatdoc.Blocks)
				{
					newSection.Blocks.Add(sourceblock.Clone<Block>());
				}
			}
		}

		protected void PrepareLastSurveyTopic(XamlPageFile file)
		{
			// Investigate button elements
			foreach (XElement element in file.Root.XElements("Button"))
			{
				string action = element.GetExtendedProperty("Action");
				// If a button already carries the GotoSubmitPage action (compared without regard
				// to case), the page is left unchanged.
				if (Value.EqualNoCaseStringValue(action, "GotoSubmitPage"))
				{
					return;
				}
			}

			XElement thisdoc = file.AcquireFlowDocument();

			thisdoc.AddXamlParagraph(null, "");
			XElement xbutton = thisdoc.AddXamlButton("GotoSubmitPageButton", "Submit");
			xbutton.SetExtendedProperty("Action", "GotoSubmitPage");
			thisdoc.AddXamlParagraph("Normal", "");
		}

		protected void GenerateSurveyPages()
		{
			#region Topic Submit
			/////////////////
			IUrl submitpage = this.Target.SubmitPage;
			// Priority order: the target's submit page, then the project's, and a topic named
			// "Submit" overrides both.
			if (submitpage == null)
			{
				submitpage = this.Target.DocSet.ProjectFile.SubmitPage;
			}

			IUrl reservedpage;
			if (this.TopicName2PathMap.TryGetValue("Submit", out reservedpage))
			{
				submitpage = reservedpage;
			}

			// Without any submit page, a default page with a Submit button is generated and
			// registered as both an output and a topic.
			if (submitpage == null)
			{
				var file = new XamlPageFile();
				var doc = file.AcquireFlowDocument();

				doc.AddXamlParagraph("Heading1", "Ready to submit");
				doc.AddXamlParagraph("Normal", "You're now ready to submit your answers. Click the \"Submit\" button below to start the upload process.");
				doc.AddXamlParagraph("Normal", "");

				var xbutton = doc.AddXamlButton("SubmitButton", "Submit");
				xbutton.SetExtendedProperty("Action", "Submit");
				doc.AddXamlParagraph("Normal", "");

				this.OutputSubmitPage = this.OutputContentFolder.AddFile("_Submit.xaml");
				file.Save(OutputSubmitPage);

				this.OutputFiles.Add(this.OutputSubmitPage);
				this.Topic2OutputFileMap[this.OutputSubmitPage] = this.OutputSubmitPage;
			}
			else
			{
				this.OutputSubmitPage = this.GenerateOutputName(submitpage);
			}
			#endregion

			HelpSystemFile.SubmitPage = this.OutputSubmitPage;

			#region Topic OnSubmitted
			/////////////////////////
			var onsubmittedpage = this.Target.OnSubmittedPage;
			if (onsubmittedpage == null)
			{
				onsubmittedpage = this.Target.DocSet.ProjectFile.OnSubmittedPage;
			}

			IUrl otherpage;
			// A topic named "OnSubmitted" overrides the configured page; without any, a default
			// confirmation page is generated.
			if (TopicName2PathMap.TryGetValue("OnSubmitted", out otherpage))
			{
				onsubmittedpage = otherpage;
			}

			if (onsubmittedpage != null)
			{
				onsubmittedpage = GenerateOutputName(onsubmittedpage);
			}

			if (onsubmittedpage == null)
			{
				var file = new XamlPageFile();
				var doc = file.AcquireFlowDocument();

				doc.AddXamlParagraph("Heading1", "Done");
				doc.AddXamlParagraph("Normal", "Your answers have been successfully uploaded.");
				doc.AddXamlParagraph("Normal", "");
				doc.AddXamlParagraph("Normal", "");

				this.OutputOnSubmittedPage = this.OutputContentFolder.AddFile("_OnSubmitted.xaml");
				file.Save(OutputOnSubmittedPage);

				this.OutputFiles.Add(this.OutputOnSubmittedPage);
				this.Topic2OutputFileMap[this.OutputOnSubmittedPage] = this.OutputOnSubmittedPage;
			}
			else
			{
				this.OutputOnSubmittedPage = this.GenerateOutputName(onsubmittedpage);
			}
			#endregion

			HelpSystemFile.OnSubmittedPage = this.OutputOnSubmittedPage;
		}
	}
}
