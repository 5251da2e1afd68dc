namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// Marks an element that owns its own chain of command responders (panes, windows, controllers)
	/// </summary>
	public interface IResponderController
		{
		}
	}
