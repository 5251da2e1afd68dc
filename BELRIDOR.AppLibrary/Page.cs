/*
 * Wraps a XAML Page document as an editable topic file. The title lives in the root Title
 * attribute and the body in a FlowDocument. Helpers create a default structure, find the first
 * heading, count search matches including the title, and mark elements whose text holds tabs. Each
 * constructor turns Indent off for this file type.
 */
namespace BELRIDOR.AppLibrary
{
using System;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Documents;
using System.Windows.Markup;

	public class XamlPageFile : XamlGenericFile<Page> 
    {
        public string Title {
			get {
					return Root.GetString("Title", null);
			}
			set {
					Root.SetAttributeValue("Title", value);
			}
		}

		public override string RootTag { get { return "Page"; } }

		public FlowDocument FlowDocumentContent {
			get {
				if(Content==null) {
					return null;
				}

				return Content.Content as FlowDocument;
			}
		}

		public XamlPageFile() : this(null,null)
        {
        }

        public XamlPageFile(string root, string content) : base(root, content)
        {
			Indent=false;
        }

		public XamlPageFile(XDocument doc) : base(doc)
        {
			Indent=false;
		}

		/// <summary>
		/// Serializes the FlowDocument with XamlWriter and uses the result as content under a
		/// "Page" root.
		/// </summary>
		public XamlPageFile(FlowDocument doc) : this("Page", XamlWriter.Save(doc))
        {
		}

		protected override void Cache() {
			base.Cache();
		}

		/// <summary>
		/// Adds a heading paragraph and then a body paragraph to the page's FlowDocument element.
		/// </summary>
		public void CreateDefaultStructure() {
			var flowDocEl=AcquireFlowDocument();

			flowDocEl.AddXamlParagraph("Heading1", "My topic heading");
			flowDocEl.AddXamlParagraph("Normal", "My topic text");
		}

		public void CreateDefaultFlowDocument() {
			AcquireFlowDocument();
		}

		public XElement AcquireFlowDocument() {
			return Root.AcquireElement("FlowDocument");
		}

		/// <summary>
		/// Searches in document order and returns the first Paragraph whose style name starts with
		/// "Heading" in any case, such as "Heading1" or "heading2".
		/// </summary>
		public XElement FindFirstHeading() {
			foreach(var paraEl in Root.XDescendants("Paragraph")) {
				var styleName=paraEl.GetXamlStyleName();
				if(styleName!=null && styleName.StartsWithIgnoreCase("Heading")) {
					return paraEl;
				}
			}

			return null;
		}

        /// <summary>
        /// LoadInternal runs first so that Content is filled. With a FlowDocument, the count is the
        /// matches in the Title attribute plus those in the document, for example 1 + 3 = 4, and
        /// the base count is not added. Otherwise only the base count is returned.
        /// </summary>
        protected override int CountOccurrences1(IFindTextSource s)  {
            LoadInternal();

			var numOccurrences=0;
			var flowDoc=Content.Content as FlowDocument;
			if(flowDoc!=null) {
				// pay attention to the topic heading
                string topicHeading = Root.GetString("Title");
				numOccurrences+=s.Count(topicHeading);

				numOccurrences+=flowDoc.CountOccurrences(s);
				return numOccurrences;
			}

			numOccurrences+=base.CountOccurrences1(s);
            return numOccurrences;
        }

		// call this one if all xml writing failed
		// replaces all \t found in text nodes with xml:space=preserve ...
		public XElement PreserveTabs() {
			// Only text inside child elements of a Paragraph, such as a Run, is checked; text
			// directly under the Paragraph is not. The method always returns null.
			foreach(var paraEl in Root.XDescendants("Paragraph")) {
				foreach(var node in paraEl.Descendants()) {
					foreach(var node2 in node.Nodes()) {
						if(node2 is XText && (node2 as XText).Value.Contains('\t')) {
							node2.Parent.SetAttribute("xml:space", "preserve");
						}
					}
				}
			}

			return null;
		}
	}
}
