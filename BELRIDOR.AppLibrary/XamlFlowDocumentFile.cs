/*
 * XAML file whose root tag is FlowDocument. It can fill an empty root with starter content.
 */
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class XamlFlowDocumentFile : XamlFile
	{
		#region constructors
		public XamlFlowDocumentFile() : this(null, null) { }
		public XamlFlowDocumentFile(string root, string content)
			: base(root, content) { }
		#endregion
		public FlowDocument FlowDocument { get; set; }
		public override string RootTag { get { return "FlowDocument"; } }
		protected override void Cache()
		{
		}
		/// <summary>
		/// Appends a Heading1 paragraph and a Normal paragraph, each holding one Run of placeholder
		/// text, to Root. The style is set on each paragraph and the text on its Run.
		/// </summary>
		public void CreateDefaultStructure()
		{
			XElement ph = Root.AddElement("Paragraph");
			ph.SetXamlStyleName("Heading1");
			XElement r = ph.AddElement("Run");
			r.Value = "My topic heading";
			XElement p = Root.AddElement("Paragraph");
			p.SetXamlStyleName("Normal");
			r = p.AddElement("Run");
			r.Value = "My topic text";
		}
	}
}
