using System.Windows.Controls;

namespace BELRIDOR.AppLibrary {
	/// <summary>
	/// The base of the shapes that hold content: a control whose template the subclass builds.
	/// </summary>
	public abstract class ShapeControl : ContentControl {
		/// <summary>
		/// Builds the template again (after a property the template depends on has changed).
		/// </summary>
		public void CreateTemplate() {
			CreateTemplate1();
		}

		/// <summary>
		/// Subclasses build and assign the template here; CreateTemplate is the public entry to it.
		/// </summary>
		protected abstract void CreateTemplate1();
	}
}
