using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Holds the tooltip topics (and the report descriptions) of the application, read from topic documents:
	/// - a XAML FlowDocument, where each Section whose Tag is "ContextHelpId:ID" (or just "ID") is topic ID;
	/// - a Word document (.docx), where each heading starts the topic named by its text.
	/// Controls name their topic with Custom.SetToolTipId; the topic shows in a CustomToolTip.
	/// </summary>
	public class ToolTipManager
	{
		/// <summary>
		/// Created lazily on the first read of Default.
		/// </summary>
		private static ToolTipManager _smDefault;

		/// <summary>
		/// Every document added, in order; _mLoadedSources holds those already read, so each is
		/// read only once.
		/// </summary>
		private List<IUrl> _mSources = new List<IUrl>();
		private List<IUrl> _mLoadedSources = new List<IUrl>();
		/// <summary>
		/// Topic ids and used ids compare case-insensitively, so "Save" and "save" are the same
		/// topic.
		/// </summary>
		private Dictionary<string, List<string>> _mTopics = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		private HashSet<string> _mUsedIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		static ToolTipManager()
		{
			EnableToolTips = true;
		}

		#region Properties

		public static ToolTipManager Default
		{
			get
			{
				if (_smDefault == null)
					_smDefault = new ToolTipManager();
				return _smDefault;
			}
		}

		public static bool EnableToolTips { get; set; }

		#endregion

		#region Sources

		/// <summary>
		/// Adds a topic document; it is read by LoadSources (at once when the sources are already loaded).
		/// </summary>
		public void LoadTopics(IUrl url)
		{
			if (url == null || _mSources.Contains(url))
				return;
			_mSources.Add(url);
			// Before the first LoadSources that read something, sources only queue up; after it, a
			// new source is read at once.
			if (_mLoadedSources.Count > 0)
				LoadSources();
		}

		/// <summary>
		/// Reads the topic documents added since the last call.
		/// A document that can't be read is left out (the tooltips it would give are not shown).
		/// </summary>
		public void LoadSources()
		{
			// Iterates a copy, so the source list may change while documents are read.
			foreach (IUrl url in _mSources.ToArray())
			{
				if (_mLoadedSources.Contains(url))
					continue;
				// Marked as loaded before reading, so a document that throws is not retried on
				// later calls.
				_mLoadedSources.Add(url);
				try
				{
					// Anything without the .docx extension is read as XAML.
					if (url.HasExtensionIn("docx"))
						LoadWordTopics(url);
					else
						LoadXamlTopics(url);
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.TraceWarning("Tooltips from {0} could not be loaded: {1}", url, e.Message);
				}
			}
		}

		private void LoadXamlTopics(IUrl url)
		{
			object root = XamlReader.Parse(FileSystem.Default.ReadString(url));
			var doc = root as FlowDocument;
			if (doc == null)
				throw new NotSupportedException("not a FlowDocument");
			LoadXamlTopics(doc.Blocks);
		}

		private void LoadXamlTopics(BlockCollection blocks)
		{
			foreach (Block block in blocks)
			{
				var section = block as Section;
				if (section == null)
					continue;
				var tag = section.Tag as string;
				if (tag.IsNull())
				{
					// A section without a string Tag only groups others, so topics can sit at any
					// depth; sections inside a tagged section are not searched.
					LoadXamlTopics(section.Blocks);
					continue;
				}
				// The prefix is 14 characters and matched case-sensitively, e.g.
				// "ContextHelpId:Save" gives "Save".
				if (tag.StartsWith("ContextHelpId:"))
					tag = tag.Substring(14);
				AddTopic(tag, section.Blocks);
			}
		}

		private void LoadWordTopics(IUrl url)
		{
			XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
			XDocument doc;
			using (MemoryStream ms = FileSystem.Default.MapFile(url))
			using (Package package = Package.Open(ms, FileMode.Open, FileAccess.Read))
			{
				// The package-level officeDocument relationship points at the main document part.
				var rel = package.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument").FirstOrDefault();
				if (rel == null)
					throw new NotSupportedException("no main document part");
				// The target URI is relative to the package root, hence resolving against "/".
				var part = package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), rel.TargetUri));
				using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
				{
					doc = XDocument.Load(s);
				}
			}

			string id = null;
			var blocks = new List<Block>();
			// Only direct paragraphs of the body are read; paragraphs inside tables are skipped.
			foreach (XElement p in doc.Descendants(w + "body").Elements(w + "p"))
			{
				var style = p.Elements(w + "pPr").Elements(w + "pStyle").Attributes(w + "val").Select(a => a.Value).FirstOrDefault();
				// Any style id starting with "Heading" (e.g. "Heading1", "heading2") starts a
				// topic; the level is dropped, so topics are flat.
				if (style != null && style.StartsWith("Heading", StringComparison.OrdinalIgnoreCase))
				{
					// Closes the previous topic before starting the next one.
					if (id != null)
						AddTopic(id, blocks);
					id = string.Concat(p.Descendants(w + "t").Select(t => t.Value)).Trim();
					blocks = new List<Block>();
					continue;
				}
				// Paragraphs before the first heading belong to no topic.
				if (id == null)
					continue;
				var para = new Paragraph();
				foreach (XElement r in p.Descendants(w + "r"))
				{
					// w:t gives its text, w:tab a tab, w:br a newline; other run children add
					// nothing.
					string text = string.Concat(r.Elements().Select(e => e.Name == w + "t" ? e.Value : e.Name == w + "tab" ? "\t" : e.Name == w + "br" ? "\n" : ""));
					if (text.Length == 0)
						continue;
					var run = new Run(text);
					var rpr = r.Element(w + "rPr");
					if (rpr != null)
					{
						if (IsWordOptionOn(rpr.Element(w + "b"), w))
							run.FontWeight = FontWeights.Bold;
						if (IsWordOptionOn(rpr.Element(w + "i"), w))
							run.FontStyle = FontStyles.Italic;
						if (IsWordOptionOn(rpr.Element(w + "u"), w))
							run.TextDecorations = TextDecorations.Underline;
					}
					para.Inlines.Add(run);
				}
				// Paragraphs with no text are dropped.
				if (para.Inlines.Count > 0)
					blocks.Add(para);
			}
			// The last topic has no following heading to close it.
			if (id != null)
				AddTopic(id, blocks);
		}

		private static bool IsWordOptionOn(XElement option, XNamespace w)
		{
			if (option == null)
				return false;
			var val = (string)option.Attribute(w + "val");
			// A toggle with no val is on; "0", "false" and "none" (the off value of underline)
			// turn it off.
			return val == null || (val != "0" && val != "false" && val != "none");
		}

		private void AddTopic(string id, IEnumerable<Block> blocks)
		{
			if (id.IsNull())
				return;
			// Kept as XAML text so every call builds new Block objects, since a WPF block belongs
			// to one document only. A repeated id replaces the earlier topic.
			_mTopics[id] = blocks.Select(b => XamlWriter.Save(b)).ToList();
		}

		#endregion

		#region Topics

		public bool HasTopic(string id)
		{
			return !id.IsNull() && _mTopics.ContainsKey(id);
		}

		/// <summary>
		/// A new document with the topic, or null when there is none. When markUsed, the id is noted as
		/// shown; wasUnused tells whether it had not been shown before.
		/// </summary>
		public FlowDocument GetToolTip(string id, bool markUsed, out bool wasUnused)
		{
			// Read before marking: the first marking call reports true, later ones false. Ids are
			// marked even when they have no topic.
			wasUnused = !id.IsNull() && !_mUsedIds.Contains(id);
			if (markUsed && !id.IsNull())
				_mUsedIds.Add(id);

			List<string> blocks;
			if (id.IsNull() || !_mTopics.TryGetValue(id, out blocks))
				return null;
			var doc = new FlowDocument();
			foreach (string xaml in blocks)
			{
				doc.Blocks.Add((Block)XamlReader.Parse(xaml));
			}
			return doc;
		}

		/// <summary>
		/// The topic as a document of its own (the report composers put it in reports), or null.
		/// </summary>
		public FlowDocument LoadTopic(string id)
		{
			bool wasUnused;
			return GetToolTip(id, false, out wasUnused);
		}

		/// <summary>
		/// The text of the topic (the report composers put it in place of a report variable), or null.
		/// </summary>
		public string LoadSnippet(string id)
		{
			FlowDocument doc = LoadTopic(id);
			if (doc == null)
				return null;
			return new TextRange(doc.ContentStart, doc.ContentEnd).Text.Trim();
		}

		/// <summary>
		/// Puts the topic of the tooltip in it; false when there is nothing to show.
		/// (In debug mode a tooltip without topic shows its "Undefined ToolTip ID" note.)
		/// </summary>
		public bool LoadCustomToolTip(CustomToolTip ct)
		{
			if (ct == null || !EnableToolTips)
				return false;
			// A tooltip's topic is loaded once; later openings reuse its viewer.
			if (ct.IsTopicLoaded)
				return true;

			bool wasUnused;
			var doc = GetToolTip(ct.ContextHelpId, true, out wasUnused);
			ct.TopicIsUnused = wasUnused;
			if (doc == null)
			{
				// Without a topic the tooltip opens in debug mode, showing its note; otherwise
				// false cancels the opening.
				ct.Note.ShowNote = GlobalVariables.IsInDebugMode;
				return GlobalVariables.IsInDebugMode;
			}

			// No padding, no scroll bars and no focus, so the viewer fits its content inside the
			// tooltip without taking keyboard focus.
			doc.PagePadding = new Thickness(0);
			var viewer = new FlowDocumentScrollViewer();
			viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
			viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
			viewer.Focusable = false;
			viewer.Document = doc;
			ct.InnerContent.Child = viewer;
			ct.Note.ShowNote = false;
			ct.IsTopicLoaded = true;
			return true;
		}

		/// <summary>
		/// Gives the element (a command's button or menu item) the tooltip of its ToolTipId, if it has one:
		/// the topic replaces the element's own tooltip text when the tooltip opens.
		/// </summary>
		public void LoadToolTips(FrameworkElement el)
		{
			var id = Custom.GetToolTipId(el);
			if (id.IsNull())
				return;
			// An existing tooltip is kept; OnToolTipOpening swaps it for a CustomToolTip only if
			// the id has a topic.
			if (el.ToolTip == null)
				el.ToolTip = new CustomToolTip(id);
			// Removing first keeps repeated calls from attaching the handler twice.
			el.ToolTipOpening -= OnToolTipOpening;
			el.ToolTipOpening += OnToolTipOpening;
		}

		private void OnToolTipOpening(object sender, ToolTipEventArgs e)
		{
			var el = sender as FrameworkElement;
			if (el == null)
				return;
			if (!EnableToolTips)
			{
				// Cancels every tooltip, including the element's own text.
				e.Handled = true;
				return;
			}
			var ct = el.ToolTip as CustomToolTip;
			if (ct == null)
			{
				var id = Custom.GetToolTipId(el);
				// Without a topic the element's own tooltip shows unchanged.
				if (!HasTopic(id))
					return;
				ct = new CustomToolTip(id);
				el.ToolTip = ct;
			}
			if (!LoadCustomToolTip(ct))
				e.Handled = true;
		}

		#endregion
	}
}
