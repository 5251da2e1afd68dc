/*
 * A send-to command captioned and tooltipped for an external viewer. Its Argument is the fixed url
 * default, and its optional second argument is null when the parameterless constructor is used.
 */
using System.Windows;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class FileSendToExternalViewerCommand : FileSendToCommand
		{
		public FileSendToExternalViewerCommand()
			: this(null)
			{
			}
		public FileSendToExternalViewerCommand(IUrl arg2)
			{
			Argument2 = arg2;
			ToolTip = "Send document to External Viewer";
			Text = "Send to External Viewer";
			Argument = new Url("default");
			}
		}
	}
