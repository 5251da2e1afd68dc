/*
 * Tracks a participant's submission state, from pending to expired.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum SubmitStatus
	{
		Pending=0,
		Submitted=1,
		NotInvited=2,
		Expired=3,
	}
}
