using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The icons of a tree editor node: of a node with children (closed and expanded) and of a leaf.
	/// </summary>
	public static class ExtensionMethods_TreeEditorItem
	{
		public static void SetIconSource(this TreeEditorItem self, ImageSource value)
		{
			self.SetValue(Custom.IconSourceProperty, value);
			// Unlike SetExpandedIconSource, this setter and SetAtomicIconSource also raise a
			// change notice named ImageSource.
			self.RaisePropertyChangedEvent("ImageSource");
		}

		public static void SetExpandedIconSource(this TreeEditorItem self, ImageSource value)
		{
			self.SetValue(Custom.ExpandedIconSourceProperty, value);
		}

		public static void SetAtomicIconSource(this TreeEditorItem self, ImageSource value)
		{
			self.SetValue(Custom.AtomicIconSourceProperty, value);
			self.RaisePropertyChangedEvent("ImageSource");
		}
	}
}
