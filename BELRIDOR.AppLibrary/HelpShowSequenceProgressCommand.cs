namespace BELRIDOR.AppLibrary
	{
	/// <summary>
	/// Browse sequence command shown as a progress control rather than a button.
	/// </summary>
	public class HelpShowSequenceProgressCommand : Command
		{
		public HelpShowSequenceProgressCommand()
			{
			ControlType = CommandControlType.Progress;
			Text = "Browse Sequence Progress";
			}
		}
	}
