/*
 * States a license key's validity, trial and expiry status.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum LicenseKeyStatus
	{
		Invalid=0,
		Valid=1,
		InTrial=2,
		TrialExpired=3,
		Expired=4	
	}
}
