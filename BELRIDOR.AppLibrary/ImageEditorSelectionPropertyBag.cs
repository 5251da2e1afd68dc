using System.Collections;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The property bag of the shapes selected in an image editor, one frame holder per selected frame.
	/// </summary>
	public class ImageEditorSelectionPropertyBag : PropertyBag
	{
		public ImageEditorSelectionPropertyBag(ImageEditor ed)
			: base((IEnumerable)ed.SelectedFrames.Select(f => new ImageEditorFramePropertyHolder(ed, f)).ToArray())
		{
		}
	}
}
