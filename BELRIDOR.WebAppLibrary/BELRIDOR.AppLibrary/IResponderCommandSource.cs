/*
 * Supplies the custom command a responder should act on.
 */
namespace BELRIDOR.AppLibrary
{
	public interface IResponderCommandSource
	{
		Command CustomCommand{get;}
	}
}
