using System;
using System.Linq;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Reads the words of a file (a XAML topic or a text file) into a search database: each word
	/// with its stem (as the search query stems it), its position in the file and a ranking that
	/// weighs title and heading words above body text.
	/// </summary>
	public class FileIndexer : Controller
	{
		/// <summary>
		/// Title words rank 10, heading words 5, all other text 1.
		/// </summary>
		const int TitleRanking = 10;
		const int HeadingRanking = 5;
		const int TextRanking = 1;

		readonly StemmerInterface _mStemmer = new PorterStemmer();
		int _mTopicId;
		/// <summary>
		/// Counts words across the whole file; SetCurrentFile resets it to 0.
		/// </summary>
		int _mWordIndex;

		/// <summary>The database the words go to.</summary>
		public IWritableSearchDatabase SearchDatabase { get; set; }

		/// <summary>The title of the file being indexed (its Title attribute or first heading).</summary>
		public string CurrentTopicTitle { get; private set; }

		public bool CanProcessFile(IUrl url)
		{
			return url.HasExtensionIn(FileExtensions.Xaml.Extensions) || url.HasExtensionIn(FileExtensions.Text.Extensions);
		}

		/// <summary>
		/// Any file without a XAML extension is read as plain text at body ranking; CanProcessFile
		/// is not consulted here.
		/// </summary>
		public void ProcessFile(IUrl url)
		{
			SetCurrentFile(url);
			if (url.HasExtensionIn(FileExtensions.Xaml.Extensions))
				ProcessXamlElement(FileSystem.Default.ReadDocument(url).Root);
			else
				ProcessText(FileSystem.Default.ReadString(url), TextRanking);
		}

		/// <summary>Starts a file: the words that follow are filed under it.</summary>
		public void SetCurrentFile(IUrl url)
		{
			// AddFile must come before any word is filed, since every entry carries this topic id.
			_mTopicId = SearchDatabase.AddFile(url);
			_mWordIndex = 0;
			CurrentTopicTitle = null;
		}

		/// <summary>Files the words of a XAML element and of all it holds.</summary>
		public void ProcessXamlElement(XElement element)
		{
			if (element == null) return;
			string title = TextAttribute(element, "Title");
			if (title != null)
			{
				// The first title found is kept; later titles are still indexed at title ranking.
				if (CurrentTopicTitle == null) CurrentTopicTitle = title;
				ProcessText(title, TitleRanking);
			}
			ProcessXamlContent(element, TextRanking);
		}

		void ProcessXamlContent(XElement element, int ranking)
		{
			// Markup that is no text of the topic: resources, styles, templates, property elements' setters...
			string name = element.Name.LocalName;
			// Returning here skips the whole subtree, its children included.
			if (name.EndsWith(".Resources") || name == "Style" || name.EndsWith("Template") || name == "Setter") return;

			if (IsHeading(element))
			{
				// The heading ranking is passed down, so every word under the heading ranks 5.
				ranking = HeadingRanking;
				if (CurrentTopicTitle == null)
				{
					// Only used when no Title has been seen yet; joins all text beneath the
					// heading.
					string text = string.Concat(element.DescendantNodes().OfType<XText>().Select(t => t.Value)).Trim();
					if (text.Length > 0) CurrentTopicTitle = text;
				}
			}

			// Attributes are filed before child nodes, so their words take the lower word indices.
			foreach (string attribute in new[] { "Text", "Content", "Header", "ToolTip" })
			{
				string text = TextAttribute(element, attribute);
				if (text != null) ProcessText(text, ranking);
			}

			foreach (XNode node in element.Nodes())
			{
				if (node is XElement) ProcessXamlContent((XElement)node, ranking);
				else if (node is XText) ProcessText(((XText)node).Value, ranking);
			}
		}

		static bool IsHeading(XElement element)
		{
			string style = (string)element.Attribute("Style");
			return element.Name.LocalName == "Paragraph" && style != null && style.IndexOf("Heading", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>The text of an attribute, or null when it is missing or a markup extension.</summary>
		static string TextAttribute(XElement element, string name)
		{
			string value = (string)element.Attribute(name);
			// A value starting with "{" is a markup extension such as a binding, not displayed
			// text.
			if (value == null || value.StartsWith("{")) return null;
			return value;
		}

		/// <summary>Files each word (a run of letters and digits) of the text.</summary>
		void ProcessText(string text, int ranking)
		{
			// A word is a maximal run of letters and digits; "Save-As 2x" files "Save", "As" and
			// "2x" at three consecutive indices.
			int i = 0;
			while (i < text.Length)
			{
				if (!char.IsLetterOrDigit(text[i]))
				{
					i++;
					continue;
				}
				int start = i;
				while (i < text.Length && char.IsLetterOrDigit(text[i])) i++;
				string word = text.Substring(start, i - start);

				var entry = new SearchDatabaseEntry { TopicId = _mTopicId, WordIndex = _mWordIndex++, Ranking = ranking };
				SearchDatabase.AddEntry(word, _mStemmer.stemNoCaseTerm(word), entry);
			}
		}
	}
}
