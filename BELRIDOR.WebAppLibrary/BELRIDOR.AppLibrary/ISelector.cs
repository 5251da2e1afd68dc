/*
 * Gets or sets the value currently chosen by a selector.
 */
namespace BELRIDOR.AppLibrary
{
	public interface ISelector
	{
		object SelectedValue {get;set;}
	}
}
