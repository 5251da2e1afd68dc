/*
 * A pane-style command that passes the accordion container style to its base and is captioned
 * Accordion.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class PaneStyleAccordionCommand : PaneStyleBaseCommand
		{
		public PaneStyleAccordionCommand()
			: base(PaneContainerStyle.Accordion)
			{
			Text = "Accordion";
			}
		}
	}
