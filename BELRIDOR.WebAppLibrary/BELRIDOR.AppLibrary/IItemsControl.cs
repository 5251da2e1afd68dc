/*
 * Exposes an item's collection as a non-generic enumerable.
 */
using System.Collections;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public interface IItemsControl
	{
		IEnumerable ItemCollection{get;}
	}
}
