/*
 * Shows an exception as a formatted, scrollable text report inside an editor pane and offers
 * commands to upload or e-mail it to support or copy it to the clipboard. Each constructor sets
 * the exception together with one of three things: the failed action text, a log entry's context,
 * or the url that failed to open. CreateContentControl builds the ScrollViewer and TextBlock and
 * fills the text through InitializeTextBlock and AddHead. OnCommand routes to the command
 * handlers, which during an update pass enable their command only when an exception is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Shapes;
using BELRIDOR.FoundationLibrary;
using M = Microsoft.Win32;



namespace BELRIDOR.AppLibrary
{
	public class ExceptionViewerEditor : Editor 
	{
		#region Properties

		public TextBlock TextBlock;
		public ScrollViewer ScrollViewer;

		/// <summary>
		/// Outside an update pass, this runs the upload dialog, and a false result marks the
		/// command aborted. The e-mail option is tested first, so when both options are checked
		/// only the e-mail is sent; when neither is checked nothing happens.
		/// </summary>
		protected bool OnDebugUploadExceptionCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = ExceptionToShow != null;
				return true;
			}

			var dialog = new GenericDialog<UploadExceptionDialogPage>(InitMode.InitializeComponent);
			var r = dialog.Run(this);

			if (r.IsFalse())
			{
				cc.IsAborted = true;
				return true;
			}
		
			if (dialog.Page.Content.registry_true_EMail.IsChecked.IsTrue())
			{
				UM.TryEMailException(ExceptionToShow, BadAction, BadUrl);
				return true;
			}

			if (dialog.Page.Content.registry_Upload.IsChecked.IsTrue())
			{
				UM.TryUploadException(ExceptionToShow, BadAction, BadUrl, dialog.Page.Content._mUserData.Text);
				return true;
			}

			return true;
		}

		protected bool OnDebugCopyExceptionToClipboardCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = ExceptionToShow != null;
				return true;
			}

			// The clipboard gets the report that BugReportFile builds from the exception, the
			// action and the url, not the text shown on screen.
			Clipboard.SetText(BugReportFile.GetErrorReport(ExceptionToShow, BadAction, BadUrl));
			return true;
		}

		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is DebugUploadExceptionCommand)
				return OnDebugUploadExceptionCommand(cc);

			if (cc.Command is DebugCopyExceptionToClipboardCommand)
				return OnDebugCopyExceptionToClipboardCommand(cc);

			return base.OnCommand(cc);
		}

		public Exception ExceptionToShow { get; set; }
		public IUrl BadUrl { get; set; }
		public string BadAction { get; set; }

		public override IUrl SelectedUrl
		{
			get
			{
				return BadUrl;
			}
		}
		#endregion
		#region Constructors

		public ExceptionViewerEditor()
		{
		}

		public ExceptionViewerEditor(string caption, Exception ex)
		{
			ExceptionToShow = ex;
			BadAction = caption;

			Title = "{0} failed".Fmt(caption.Quote());
			HeaderTitle = "Exception Viewer";
			EnableToolBar = true;
		}

		public ExceptionViewerEditor(LogEntry e)
		{
			ExceptionToShow = e.Exception;
			BadAction = e.Context;

			Title = "{0} failed".Fmt(BadAction.Quote());
			HeaderTitle = "Exception Viewer";
			EnableToolBar = true;
		}

		public ExceptionViewerEditor(IUrl url, Exception ex)
		{
			ExceptionToShow = ex;
			BadUrl = url;

			Title = "Failed to open " + url.Name;
			HeaderTitle = "Exception Viewer";
			EnableToolBar = true;
		}
		
		#endregion
		#region Methods

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void InitializeToolBar(CustomToolBar menu)
		{
			new DebugUploadExceptionCommand().AddTo(menu, this);
			
			// The toolbar offers open-as-text only when a url failed to open, while the context
			// menu always adds it.
			if (BadUrl != null)
				new EditOpenAsTextCommand().AddTo(menu, this);

			new DebugCopyExceptionToClipboardCommand().AddTo(menu, this);
		}

		public override void BuildContextMenu(ContextMenu menu)
		{
			new DebugUploadExceptionCommand().AddTo(menu, this);
			new EditOpenAsTextCommand().AddTo(menu, this);

			new DebugCopyExceptionToClipboardCommand().AddTo(menu, this);
		}

		protected override UIElement CreateContentControl()
		{
			ScrollViewer = new ScrollViewer();
			ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

			TextBlock = new TextBlock();
			TextBlock.Margin = new Thickness(12);
			TextBlock.TextWrapping = TextWrapping.NoWrap;

			InitializeTextBlock();

			ScrollViewer.Content = TextBlock;
			return ScrollViewer;
		}

		/// <summary>
		/// Builds tagged text for SetFormat from these parts in order: the head, then the message,
		/// type and stack trace, then every inner exception, then the application build. The first
		/// Hyperlink in the formatted inlines is then pointed at a command: uri that names the
		/// upload command type, so the text must yield at least one hyperlink.
		/// </summary>
		protected virtual void InitializeTextBlock()
		{
			var sb = new StringBuilder();
			AddHead(sb);

			sb.AppendLine("[b]Message[/b]".Colon());
			sb.AppendLine(ExceptionToShow.Message);
			sb.AppendLine();

			sb.AppendLine("[b]Error Type[/b]".Colon());
			sb.AppendLine(ExceptionToShow.GetType().ToString());
			sb.AppendLine();

			sb.AppendLine("[b]Stack Trace[/b]".Colon());
			sb.Append(ExceptionToShow.StackTrace);
			sb.AppendLine();
			sb.AppendLine();

			var ex = ExceptionToShow.InnerException;
			var indent = 0;

			// Walks the InnerException chain until it reaches null and adds the type, message and
			// stack for each level.
			while (ex != null)
			{
				sb.AppendLine("[b]Inner Error:[/b] {0}".Fmt(ex.GetType().ToString()).Colon().Indent(indent));
				sb.AppendLine("[b]Inner Message:[/b] {0}".Fmt(ex.Message).Indent(indent));
				sb.AppendLine("[b]Inner Stack:[/b] {0}".Fmt(ex.StackTrace).Indent(indent));
				sb.AppendLine();
				sb.AppendLine();

				ex = ex.InnerException;
			}

			sb.AppendLine("[b]Build[/b]".Colon());
			sb.Append(Application.Current.GetBuild());

			TextBlock.Inlines.SetFormat(sb.ToString());

			var link = TextBlock.Inlines.OfType<Hyperlink>().First();
			link.NavigateUri = new Uri("command:" + typeof(DebugUploadExceptionCommand).ToString());
		}

		/// <summary>
		/// Heads the report with the failed url's name and file system path when BadUrl is set, and
		/// otherwise with BadAction. It then adds a line that names the upload command and
		/// GlobalVariables.Company.
		/// </summary>
		protected virtual void AddHead(StringBuilder sb)
		{
			if (BadUrl != null)
			{
				sb.AppendLine("[b]Oops, something bad happened when opening [red]{0}[/red]:[/b]".Fmt(BadUrl.Name));
				sb.AppendLine();
				sb.AppendLine("[b]Path[/b]".Colon());
				sb.AppendLine(BadUrl.ToFileSystemPath());
			}
			else
			{
				sb.AppendLine("[b]Oops, something bad happened ([red]{0}[/red])[/b]".Fmt(BadAction));
			}

			sb.AppendLine();
			sb.AppendLine("Click [lp]{0}[/lp] to upload this data to the {1} technical support team.".Fmt(new DebugUploadExceptionCommand().Text.Quote(), GlobalVariables.Company));
			sb.AppendLine();
		}

		/// <summary>
		/// Opening a file does nothing, because the editor only displays the exception it was
		/// given.
		/// </summary>
		protected override void OpenFile1(IUrl url)
		{
		}
		#endregion
	}
}
