/*
 * A contract to load the document property pages for another pane into a properties pane.
 */
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
	{
	public interface IDocumentPropertyPageProvider
		{
		void LoadDocumentPropertyPagesFor(Pane other, PropertiesPane pane);
		}
	}
