using System.Collections;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The property bag of the selected entries of a tree editor; after a change the entries
	/// are set up again from their elements, so that the tree shows the new title and link.
	/// </summary>
	public class TreeEditorPropertyBag : PropertyBag
	{
		private TreeEditor Editor { get; set; }

		/// <summary>
		/// Takes a snapshot of the selection when the bag is created.
		/// </summary>
		public TreeEditorPropertyBag(TreeEditor ed) : base((IEnumerable)ed.SelectedItems.Cast<object>().ToArray())
		{
			Editor = ed;
		}

		protected override void OnBagWasSet()
		{
			base.OnBagWasSet();
			// Re-reads title, link and icons from each edited element.
			foreach (TreeEditorItem item in Backend.OfType<TreeEditorItem>())
			{
				Editor.InitItem(item);
			}
		}
	}
}
