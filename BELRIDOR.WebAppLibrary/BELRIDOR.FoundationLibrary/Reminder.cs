/*
 * Schedules the next reminder, from on launch to never.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum Reminder
	{
		OnLaunch=0,
		InOneDay=1,
		InOneWeek=2,
		InTwoWeeks=3,
		InOneMonth=4,
		Never=5,
	}
}
