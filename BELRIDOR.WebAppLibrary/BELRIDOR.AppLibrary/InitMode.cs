/*
 * Selects whether a component is initialized or left as is.
 */
namespace BELRIDOR.AppLibrary
{
	public enum InitMode
	{
		None=0,
		InitializeComponent=1,
	}
}
