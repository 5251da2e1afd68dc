/*
 * Describes a command responder that fills a properties pane with document or selection pages, and
 * exposes visual-tree facts such as parent, visibility and keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public interface IPropertiesPaneSource : ICommandResponder
	{
		int SelectionForPropertiesChangeCount{get;set;}
		bool HasProperties {get;}
		bool HasDocumentProperties{get;}
		object SelectionForProperties{get;}
		void LoadDocumentPropertyPages (PropertiesPane pane);
		void LoadSelectionPropertyPages (PropertiesPane pane);

		DependencyObject Parent {get;}
		bool IsVisible{get;}
		bool IsKeyboardFocusWithin{get;}

	    bool IsDescendantOf(DependencyObject obj);
	}
}
