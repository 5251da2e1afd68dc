/*
 * Shows an exception raised while a command was running, extending the exception viewer with the
 * failing command. The constructor stores both, sets the titles and enables the toolbar. The
 * toolbar and the context menu each receive the same upload and copy-to-clipboard debug commands.
 * AddHead opens the report in the viewer's bracket markup and names and prints the command when
 * one is known. When the command is null, it writes a short header instead.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ExceptionCommandViewerEditor : ExceptionViewerEditor
    {
        public Command BadCommand { get; set; }

        public ExceptionCommandViewerEditor(Command cmd, Exception ex)
        {
            ExceptionToShow = ex;
            BadCommand = cmd;

            Title = "Failed to run command";
            HeaderTitle = "Exception Viewer";
            EnableToolBar = true;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        protected override void InitializeToolBar(CustomToolBar menu)
        {
            new DebugUploadExceptionCommand().AddTo(menu, this);
            new DebugCopyExceptionToClipboardCommand().AddTo(menu, this);
        }

        public override void BuildContextMenu(ContextMenu menu)
        {
            new DebugUploadExceptionCommand().AddTo(menu, this);
            new DebugCopyExceptionToClipboardCommand().AddTo(menu, this);
        }

        protected override void AddHead(StringBuilder sb)
        {
            if (BadCommand != null)
            {
                sb.AppendLine("[b]Oops, something bad happened when running the command [red]{0}[/red]:[/b]".Fmt(BadCommand.OperationName.Quote()));
                sb.AppendLine();
                // The button label is read from a new command instance, so the prompt quotes the
                // same text that the toolbar command shows.
                sb.AppendLine("Click [lp]{0}[/lp] to upload this data to the {1} technical support team.".Fmt(new DebugUploadExceptionCommand().Text.Quote(), GlobalVariables.Company));
                sb.AppendLine();

                sb.AppendLine("[b]Command[/b]".Colon());
                sb.AppendLine(BadCommand.ToString());
                sb.AppendLine();

            }
            else
                sb.AppendLine("[b]Oops, something bad happened[/b]");

        }

        protected override void OpenFile1(IUrl url) 
        {
        }
    }
}
