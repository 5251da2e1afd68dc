/*
 * Names the hosting kind: Windows, console, Office add-in or Silverlight.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum ApplicationType
	{
		Windows=0,
		Console=1,
		OfficeAddIn=2,
		Silverlight=3
	}
}
