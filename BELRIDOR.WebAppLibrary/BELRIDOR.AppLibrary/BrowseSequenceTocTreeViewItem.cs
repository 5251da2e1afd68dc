/*
 * Subclasses TocTreeViewItem without adding members; the parameterless constructor is empty, so
 * all behaviour comes from the base class.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Media.Animation;


using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Models a TocTreeViewItem (TreeViewItem)
	/// </summary>
	public class BrowseSequenceTocTreeViewItem : TocTreeViewItem
	{
		public BrowseSequenceTocTreeViewItem()
		{
		}
	}
}
