/*
 * Defines a command that adds nothing to Command except its "Open Exception" caption.
 */
using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	//----------------------------------------------------------
	public class MiscOpenExceptionCommand : Command
	{
		public MiscOpenExceptionCommand()
		{
			Text = "Open Exception";
		}
	}
}
