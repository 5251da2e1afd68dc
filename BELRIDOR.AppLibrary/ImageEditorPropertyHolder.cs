using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The document properties of an image editor: the size of its image.
	/// </summary>
	public class ImageEditorPropertyHolder : PropertyHolder
	{
		public ImageEditor Editor { get; set; }

		public object Width
		{
			get { return HasImage ? (object)Editor.ImageDocument.Width : null; }
		}

		public object Height
		{
			get { return HasImage ? (object)Editor.ImageDocument.Height : null; }
		}

		private bool HasImage
		{
			get { return Editor.ImageDocument != null && Editor.ImageDocument.ImageSource != null; }
		}

		public ImageEditorPropertyHolder(ImageEditor ed)
		{
			Editor = ed;
		}
	}
}
