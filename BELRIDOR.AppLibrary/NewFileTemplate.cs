/*
 * Holds one template for creating a new file, with display properties that give the icon for its
 * extension and its name as the caption.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class NewFileTemplate : DependencyObject
	{
		#region Properties

		public string TemplateType { get; set; }
		public string TemplateName { get; set; }
		public string Extension { get; set; }
		public string OpenAs { get; set; }
		public IUrl TargetFolder { get; set; }
		public BaseFile Template { get; set; }

		public System.Windows.Media.ImageSource ImageSource														
		{ 
			get	
			{ 
				// The icon lookup goes by extension, so any base name works in the temporary url.
				return ImageLoader.Default.GetSmallImageSourceForExtension(new Url("foo." + Extension)); 
			} 
		}

		public object ImageText
		{
			get
			{
				return TemplateName;
			}
		}

		#endregion
		#region Constructors

		public NewFileTemplate()
		{
		}
		#endregion
		#region Methods

		/// <summary>
		/// Parses exts into an ExtensionList and matches Extension without regard to case.
		/// </summary>
		public bool HasExtensionIn(string exts)
		{
			var list = new ExtensionList(exts);
			return list.ContainsNoCase(Extension);
		}
		#endregion
	}
}
