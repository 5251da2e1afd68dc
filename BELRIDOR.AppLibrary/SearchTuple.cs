/*
 * Value type that holds two strings, First and Last, with no behavior.
 */
namespace BELRIDOR.AppLibrary
{
	public struct SearchTuple
	{
		public string First { get; set; }
		public string Last { get; set; }
	}
}
