/*
 * Lists the four WPF TextAlignment values, each paired with a display name, in a
 * UIValueCollection.
 */
namespace BELRIDOR.AppLibrary {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Media3D;
	using System.Windows.Media.Effects;
	using System.Windows.Documents.DocumentStructures;

	public class TextAlignmentUIValueCollection : UIValueCollection {
		/// <summary>
		/// Both flags go straight to the base constructor; the four entries are added afterwards,
		/// in Left, Right, Center, Justify order.
		/// </summary>
		public TextAlignmentUIValueCollection(bool addAsIs,bool addDefault) : base(addAsIs,addDefault) {
			this.Add(TextAlignment.Left, "Left");
			this.Add(TextAlignment.Right, "Right");
			this.Add(TextAlignment.Center, "Center");
			this.Add(TextAlignment.Justify, "Justify");
		}
	}
}
