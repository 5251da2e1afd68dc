/*
 * Names two actions, Set and Reset, for callers to choose between.
 */
namespace BELRIDOR.AppLibrary
	{
	public enum ActionType
		{
		Set,
		Reset
		}
	}
