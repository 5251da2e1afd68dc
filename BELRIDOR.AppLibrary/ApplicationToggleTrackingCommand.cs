/*
 * A checkable command captioned Track Application Events. The parameterless constructor passes a
 * null update file on to the base.
 */
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class ApplicationToggleTrackingCommand : Command
		{
		public ApplicationToggleTrackingCommand()
			: this(null)
			{
			}
		public ApplicationToggleTrackingCommand(UpdateFile file)
			: base(file)
			{
			Text = "Track Application Events";
			IsCheckable = true;
			}
		}
	}
