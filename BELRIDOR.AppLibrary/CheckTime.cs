/*
 * When an update check runs: at startup, on a timer, or on user request.
 */
namespace BELRIDOR.AppLibrary
	{
	public enum CheckTime
		{
		Startup,
		Timer,
		User
		}
	}
