/*
 * Exposes a string identifier that selects the matching context help.
 */
namespace BELRIDOR.AppLibrary
{
	public interface IContextHelpSource
	{
		string ContextHelpId {get;}
	}
}
