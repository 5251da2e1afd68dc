using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// An entry of the typeface list of the font page: shows the face name of a typeface of the
	/// chosen family and holds the typeface as its value. The entry made without a typeface stands
	/// for none.
	/// </summary>
	public class TypefaceListItem : ITagValueHolder, IComparable<TypefaceListItem> {
		public object Tag { get; set; }

		Typeface Typeface {
			get { return Tag as Typeface; }
		}

		public TypefaceListItem() {
		}

		public TypefaceListItem(Typeface t) {
			Tag = t;
		}

		/// <summary>
		/// Orders by stretch, then weight, then style name compared ordinally. An entry without a
		/// typeface sorts before any real one, and two such entries compare equal: (0 - 1) gives
		/// -1.
		/// </summary>
		public int CompareTo(TypefaceListItem other) {
			if (Typeface == null || other.Typeface == null) {
				return (Typeface == null ? 0 : 1) - (other.Typeface == null ? 0 : 1);
			}
			int c = Typeface.Stretch.ToOpenTypeStretch().CompareTo(other.Typeface.Stretch.ToOpenTypeStretch());
			if (c == 0) {
				c = Typeface.Weight.ToOpenTypeWeight().CompareTo(other.Typeface.Weight.ToOpenTypeWeight());
			}
			if (c == 0) {
				c = string.Compare(Typeface.Style.ToString(), other.Typeface.Style.ToString(), StringComparison.Ordinal);
			}
			return c;
		}

		/// <summary>
		/// Prefers the en-us face name, else the first name the typeface has. The empty entry, and
		/// a typeface with no names, show an empty string.
		/// </summary>
		public override string ToString() {
			if (Typeface == null) {
				return "";
			}
			string name;
			if (Typeface.FaceNames.TryGetValue(XmlLanguage.GetLanguage("en-us"), out name)) {
				return name;
			}
			return Typeface.FaceNames.Values.FirstOrDefault() ?? "";
		}
	}
}
