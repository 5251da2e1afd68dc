/*
 * Lists the two manufacturers, numbered zero and one.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum Manufacturer
	{
		NorreVel=0,
		ValriRex=1
	}
}
