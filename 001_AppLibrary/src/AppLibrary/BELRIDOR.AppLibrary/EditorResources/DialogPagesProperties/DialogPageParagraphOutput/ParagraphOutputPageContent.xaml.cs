using System.Windows;
using System.Windows.Controls;
using BELRIDOR.TemplateObjectModel;

namespace BELRIDOR.AppLibrary
{
	public partial class ParagraphOutputPageContent : UserControl
	{
		public ParagraphOutputPageContent()
		{
			InitializeComponent();
		}
	}
}
