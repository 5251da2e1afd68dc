/*
 * XamlGenericFile for a Canvas root, with RootTag "Canvas". The FlowDocument constructor
 * serializes the document with XamlWriter.Save and passes it as content with "Page" as the root;
 * the default constructor passes null for both. Cache and CreateDefaultStructure add no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using D = System.Diagnostics;
using E = System.Windows.Documents.EditingCommands;
using IO = System.IO;
using M = System.Windows.Media;
using Threading = System.Windows.Threading;

namespace BELRIDOR.AppLibrary
{
	public class XamlCanvasFile : XamlGenericFile<Canvas>
	{
		public override string RootTag { get { return "Canvas"; } }
		
		public XamlCanvasFile() : 
			this(null, null)
		{
		}
		
		public XamlCanvasFile(string root, string content) : base(root, content)
		{
		}
		
		public XamlCanvasFile(FlowDocument doc) :
			this("Page", XamlWriter.Save(doc))
		{
		}
		
		protected override void Cache()
		{
			base.Cache();
		}
		
		public void CreateDefaultStructure()
		{
		}
	}
}
