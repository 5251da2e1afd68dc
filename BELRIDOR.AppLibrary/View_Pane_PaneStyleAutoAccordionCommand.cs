namespace BELRIDOR.AppLibrary
{
	/******************PaneStyleAutoAccordionCommand********************/
	/// <summary>Command to set the style of the panes to black and bolded as an accordion</summary>
	public class PaneStyleAutoAccordionCommand : PaneStyleBaseCommand
	{
		//********* Constructor **********
		/// <summary>Main constructor</summary>
		public PaneStyleAutoAccordionCommand():
			base(PaneContainerStyle.AutoAccordion)
		{
			// The style goes through PaneStyleBaseCommand to the base Command constructor. Only
			// the text is set here.
			Text = "Auto Accordion";
		}		
	}

}
