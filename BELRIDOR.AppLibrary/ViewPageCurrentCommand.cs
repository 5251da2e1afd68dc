namespace BELRIDOR.AppLibrary
{
	//*******************************ViewPageCurrentCommand*******************************
	/// <summary>Command to get the current page number (Label)</summary>
    public class ViewPageCurrentCommand : Command
	{
		//******** Constructor ********
		/// <summary>Constructor</summary>
        public ViewPageCurrentCommand()
		{
			// Rendered as a label, so it shows text rather than acting as a clickable item.
			ControlType = CommandControlType.Label;
			Text = "Page [nn]";
		}
	}

}
