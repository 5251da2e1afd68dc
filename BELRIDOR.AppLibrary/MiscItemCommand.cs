/*
 * A checkable menu item that carries a modifier string and, optionally, an action.
 */
using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class MiscItemCommand: Command {
		public MiscItemCommand (string arg, string text)
		{
			// The text is changed only when one is given; otherwise the base label is kept.
			Modifier = arg;
			if (text != null) Text = text;
			IsCheckable = true;
		}

		public MiscItemCommand (string arg, Action a)
		{
			Modifier = arg;
			// In this overload the modifier doubles as the label.
			Text = arg;
			IsCheckable = true;
			Action = a;
		}

		public Action Action { get; set; }
	}
}
