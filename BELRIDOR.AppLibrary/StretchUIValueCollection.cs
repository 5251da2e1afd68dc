/*
 * Offers the four WPF Stretch modes, each with a display label, and passes the two flags to the
 * base collection.
 */
namespace BELRIDOR.AppLibrary
{
using System.Windows.Media;

	public class StretchUIValueCollection : UIValueCollection {
		public StretchUIValueCollection(bool addAsIs, bool addDefault) : base(addAsIs, addDefault) {
			Add(Stretch.None, "None");
			Add(Stretch.Fill, "Fill");
			Add(Stretch.Uniform, "Uniform");
			Add(Stretch.UniformToFill, "Uniform To Fill");
		}
	}
}
