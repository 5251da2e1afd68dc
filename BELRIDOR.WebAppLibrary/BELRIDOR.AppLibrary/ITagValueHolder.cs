/*
 * Carries an arbitrary tag object, readable and writable by callers.
 */
namespace BELRIDOR.AppLibrary
{
	public interface ITagValueHolder
	{
		object Tag {get;set;}
	}
}
