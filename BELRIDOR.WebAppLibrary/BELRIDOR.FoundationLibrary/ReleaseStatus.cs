/*
 * Marks a release stage as alpha, beta or final.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum ReleaseStatus
	{
		Alpha=0,
		Beta=1,
		Final=2,
	}
}
