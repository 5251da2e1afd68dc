/*
 * Shows message boxes, exception reports and file-operation prompts for a window, caching one
 * messenger per window through Custom.GetUM and SetUM. Callers usually build text into Message
 * with Format, AddLine or FormatException and then call a parameterless dialog method; a null text
 * or caption falls back to Message or Caption. Each public dialog method runs through the Owner's
 * Dispatcher when Owner is set, and runs on the calling thread otherwise. Its private counterpart
 * ending in "1" parents the box to Window when there is one. The Try* file helpers clear
 * LastException, report any failure through ReportOpenableException and return false instead of
 * throwing.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Media;
using System.ServiceModel;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Xml.Serialization;
using System.Windows.Threading;
// Linq
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary.BasicServiceReference;
using DataGrid=System.Windows.Controls.DataGrid;
using DataGridCell=System.Windows.Controls.DataGridCell;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MessageBoxButton = System.Windows.MessageBoxButton;

namespace BELRIDOR.AppLibrary
{
public class UserMessenger : ResponderController
{
	// Keep a global count of how many modal windows are open.
	public static Stack<System.Windows.Window> ModalStack = new Stack<System.Windows.Window>();
	/// <summary>
	/// A plain counter. Most private dialog methods below raise it before showing a box and lower
	/// it in finally, so it returns to its earlier value even when Show throws. The two
	/// ReportException1 overloads leave it alone.
	/// </summary>
	private static int _smCurrentModalOpenCount = 0;
	/// <summary>
	/// Has a public setter, so code outside this class can also change the count.
	/// </summary>
	public static int CurrentModalOpenCount 
	{ 
		get
		{ 
			return _smCurrentModalOpenCount;
		}
		set
		{
			_smCurrentModalOpenCount = value;
		}
	}

	/// <summary>
	/// Set to the program title by the constructor. It is the caption used whenever a dialog method
	/// receives a null caption.
	/// </summary>
	public string Caption {get;set;}
	/// <summary>
	/// The body used by the parameterless dialogs. Format replaces it, AddLine appends to it, and
	/// FormatException and FormatShortException overwrite it.
	/// </summary>
	public string Message {get;set;}
	/// <summary>
	/// Used as the parent when running the folder browser.
	/// </summary>
	public UIElement OwnerControl {get;set;}
	
	public UserMessenger(UIElement owner) : base(owner)
	{  
		Caption = GlobalVariables.ProgramTitle;
		OwnerControl = owner;
	} 

	/// <summary>
	/// A null window falls back to the application's main window, and the method returns null when
	/// there is no running Application. A messenger is created and stored on the window on the
	/// first request, so later calls for the same window return that same instance.
	/// </summary>
	public static UserMessenger Get(Window w)
	{         
		if(w == null) 
		{   
			if(System.Windows.Application.Current == null) return null;
			w = System.Windows.Application.Current.MainWindow;
		}
		if(Custom.GetUM(w) == null) Custom.SetUM(w, new UserMessenger(w));
		return Custom.GetUM(w);
	}

	/// <summary>
	/// Window.GetWindow returns null for an element that is not hosted in a window, which sends the
	/// request on to the main-window fallback.
	/// </summary>
	public static UserMessenger Get(UIElement el)
	{
		Window w = System.Windows.Window.GetWindow(el);
		return Get(w);
	}



	public static void Beep()
	{   
		SystemSounds.Beep.Play();
	}



	// BASIC SIMPLE DIALOGS
	// Handles the boilerplating of opening in correct thread.
	// The real methods for these are down below in the public INTERFACE SECTION.

	private void ConfirmOK1(string text, string cap)
	{
		// The count goes up before the box opens and comes down in finally, after the modal box
		// has closed or Show has thrown.
		try
		{
			CurrentModalOpenCount++;
			if(cap==null) cap = Caption;
			if(text==null) text= Message;
			// With no Window the box has no owner. Otherwise it is shown modal to that window.
			if(Window == null) MessageBox.Show(text, cap, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			else MessageBox.Show(Window, text, cap, MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}
		finally{CurrentModalOpenCount--;}
	}

	/// <summary>
	/// Returns true only for OK, so Cancel or closing the box gives false.
	/// </summary>
	private bool ConfirmOKCancel1(string text, string caption)
	{   
		try
		{
			CurrentModalOpenCount++;
			if(caption==null) caption = Caption;
			if(text==null) text= Message;
			MessageBoxResult result;      
			if(Window == null) result = MessageBox.Show(text, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question);
			else result = MessageBox.Show(Window, text, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question);
			return result == MessageBoxResult.OK;
		}
		finally{CurrentModalOpenCount--;}
	}

	/// <summary>
	/// Returns true only when the user picks Yes.
	/// </summary>
	private bool ConfirmYesNo1(string text, string caption)
	{   
		try
		{
			CurrentModalOpenCount++;
			if(caption==null) caption = Caption;
			if(text==null) text= Message;     
			MessageBoxResult result;         
			if(Window == null) result = MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
			else result = MessageBox.Show(Window, text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
			return result == MessageBoxResult.Yes;
		}
		finally{CurrentModalOpenCount--;}
	}

	/// <summary>
	/// Returns the raw result so the caller can tell Cancel apart from No.
	/// </summary>
	private MessageBoxResult ConfirmYesNoCancel1(string text, string caption)
	{
		try 
		{
			CurrentModalOpenCount++;
			if(caption==null) caption = Caption;
			if(text==null) text= Message;
			if(Window == null) return MessageBox.Show(text, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
			return MessageBox.Show(Window, text, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
		}
		finally{CurrentModalOpenCount--;}
	}

	/// <summary>
	/// Plays the exclamation sound first, then shows an error box with the given or default text.
	/// </summary>
	private void ReportException1(string message, string caption)
	{   
		if(message==null) message= Message;
		if(caption==null) caption = Caption;
		SystemSounds.Exclamation.Play();
		if(Window == null) MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
		else MessageBox.Show(Window, message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
	}

	/// <summary>
	/// The body is the message, a blank line, then the exception message in brackets. For example,
	/// "Save failed" with "Disk full" shows "Save failed\n\n[Disk full]". The caption is always
	/// Caption, and the exception is tracked only after the box is closed.
	/// </summary>
	private void ReportException1(string message, Exception e)
	{
		if(message==null) message= Message;
		SystemSounds.Exclamation.Play();
		StringBuilder captionbuf = new StringBuilder();
		captionbuf.AppendLine(message);
		string result = string.Format("{0}\n\n[{1}]", message, e.Message);
		if(Window == null) MessageBox.Show(result, Caption, MessageBoxButton.OK, MessageBoxImage.Error);
		else MessageBox.Show(Window, result, Caption, MessageBoxButton.OK, MessageBoxImage.Error);
		ApplicationTracker.Default.TrackException(e);
	}

	private void ReportWarning1(string message, string caption)
	{   
		try
		{
			CurrentModalOpenCount++;
			if(message==null) message= Message;
			if(caption==null) caption = Caption;
			if(Window == null) MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
			else MessageBox.Show(Window, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
		}
		finally{CurrentModalOpenCount--;}
	}

	/// <summary>
	/// Uses only Message and Caption, adding the caller's default result and options to the chosen
	/// buttons and icon.
	/// </summary>
	private MessageBoxResult RunMessageBox1(MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defResult, MessageBoxOptions options)
	{
		try
		{
			CurrentModalOpenCount++;
			if(Window == null) return MessageBox.Show(Message, Caption, buttons, icon, defResult, options);
			return MessageBox.Show(Window, Message, Caption, buttons, icon, defResult, options);
		}
		finally{CurrentModalOpenCount--;}
	}

#region ADVANCED USE

	/// <summary>
	/// string.Format throws if the braces in format do not match args.
	/// </summary>
	public void Format(string format, params object[] args)
	{
		Message = string.Format(format, args);
	}

	/// <summary>
	/// The newline is added even when format is null, so AddLine(null) appends an empty line. For
	/// example, Message "A" followed by AddLine("B {0}", 2) gives "A\nB 2".
	/// </summary>
	public void AddLine(string format, params object[] args)
	{
		Message += "\n";
		if(format == null) return;
		string text = string.Format(format, args);
		Message += text;
	}

	/// <summary>
	/// Builds in order: the formatted caption, a blank line, the exception type and message, one
	/// pair of lines per inner exception, then the stack trace.
	/// </summary>
	public void FormatException(string caption, Exception ex, params object[] args)
	{ StringBuilder buf = new StringBuilder();
		string c = string.Format(caption, args).Colon();
		buf.AppendLine(c);buf.AppendLine();
		buf.AppendLine("Internal Error: {0}".Fmt(ex.GetType().ToString()).Colon());
		buf.AppendLine(ex.Message);
		// Starts at 1 so the first inner exception gets Indent(1), its inner exception Indent(2),
		// and so on, showing the nesting depth.
		int level = 1;
		for(var sub = ex.InnerException; sub != null; sub = sub.InnerException)
		{
			buf.AppendLine("Inner Exception: {0}".Fmt(sub.GetType().ToString()).Indent(level));
			buf.AppendLine("Inner Message: {0}".Fmt(sub.Message).Indent(level));
			level++;
		}
		
		buf.AppendLine();  
		buf.AppendLine("Stack Trace".Colon());
		buf.AppendLine(ex.StackTrace);
		Message = buf.ToString();
	}

	/// <summary>
	/// Writes the same heading and message as FormatException but leaves out inner exceptions and
	/// the stack trace.
	/// </summary>
	public void FormatShortException(string caption, Exception ex, params object[] args)
	{ StringBuilder buf = new StringBuilder();
		string c = string.Format(caption, args).Colon();
		buf.AppendLine(c);buf.AppendLine();
		buf.AppendLine("Internal Error: {0}".Fmt(ex.GetType().ToString()).Colon());
		buf.AppendLine(ex.Message);

		Message = buf.ToString();
	}

	public bool TryEmailDocument(IUrl file)
	{
		var client = new MailClient(this);
		return client.TryEmailDocument(file);
	}

	/// <summary>
	/// Reports with no command context, so no command-level tracking takes place.
	/// </summary>
	public void ReportOpenableException(string caption, Exception ex)
	{
		ReportOpenableException(caption, ex, null);
	}

	// Can be called repeatedly by rethrowing and rereporting.
	// DO NOT REPORT SAME EXCEPTION REPEATEDLY W/O RETHROWING!
	public void ReportOpenableException(string caption, Exception ex, CommandContext cc)
	{        
		// The exception is recorded and tracked before any UI is shown. It is tracked against a
		// command only when cc carries a Command.
		LastException = ex;
		ApplicationTracker.Default.TrackException(ex);
		if(cc!=null && cc.Command != null)
			ApplicationTracker.Default.TrackCommandException(ex, cc);

		Beep();
		CustomWindow cw = null;
		// The rich exception dialog is used only when Owner sits in a visible CustomWindow and a
		// CustomApplication is running. Otherwise control falls through to the plain error box at
		// the end.
		if(Owner != null) cw = System.Windows.Window.GetWindow(Owner) as CustomWindow;
		if(cw != null && CustomApplication.Current!=null && cw.IsVisible)
		{	var dlog = new GenericDialog<HandleExceptionDialogPage>(InitMode.InitializeComponent);
			Window w = cw;
			dlog.Page.Content._mMessage.Text = ex.Message;
			bool? result = dlog.Run(w);
			// If IsFalse holds for the dialog result, the report ends here with nothing further
			// done.
			if(result.IsFalse()) return;
			// The options are checked in order (view, e-mail, upload), and only the first one
			// checked is acted on.
			if(dlog.Page.Content.registry_true_View.IsChecked.IsTrue()) 
			{
				// With a command context the viewer shows the command together with the exception.
				// Without one it shows the caption instead.
				if(cc != null)
				{
					var ee = new ExceptionCommandViewerEditor(cc.Command, ex);
					var url = new Url { Tag = ee };
					// With no main window or root editor, the viewer runs as a dialog. Otherwise
					// it opens as an MDI editor through a Url whose Tag carries the editor.
					if(CustomApplication.Current.CustomMainWindow == null || CustomApplication.Current.CustomMainWindow.RootEditor == null)
						CustomApplication.Current.RunDialog(null, ee);
					else CustomApplication.Current.OpenInMdiEditor(url, false);
				}
				else
				{
					var ee = new ExceptionViewerEditor(caption, ex);
					var url = new Url { Tag = ee };
					if(CustomApplication.Current.CustomMainWindow == null || CustomApplication.Current.CustomMainWindow.RootEditor == null)
						CustomApplication.Current.RunDialog(null, ee);
					else CustomApplication.Current.OpenInMdiEditor(url, false);
				}
			}
			else if(dlog.Page.Content.registry_EMail.IsChecked.IsTrue()) 
			{
				TryEMailException(ex, caption, null);
			}
			else if(dlog.Page.Content.registry_Upload.IsChecked.IsTrue()) 
			{
				// Only the upload path passes on the text the user typed into the dialog.
				TryUploadException(ex, caption, null, dlog.Page.Content._mUserData.Text);
			}
			return;
		}
		
		// The fallback path rebuilds Message with the full exception details and shows it as an
		// error box.
		FormatException(caption, ex);
		ReportException();
	}

	/// <summary>
	/// If the upload fails, the user is asked whether to e-mail instead, and the result of the
	/// e-mail attempt is returned. Message is overwritten by that prompt.
	/// </summary>
	public bool TryUploadException(Exception ex, string action, IUrl badurl, string message)
	{
		var doc = BugReportFile.GetExceptionDocument(ex, action, badurl, message);
		if(UM.TryUploadToExceptionServer(ErrorReport.Exception, doc.ToString())) return true;
		Format("Failed to contact the {0} Exception Server.\n\nDo you want to email the data instead?".Fmt(GlobalVariables.Company));
		if(ConfirmYesNo()) return TryEMailException(ex, action, badurl);
		return false;
	}

	/// <summary>
	/// Writes the exception document to a new temporary .xml file and mails it to the company
	/// error-report address under the subject "Error report".
	/// </summary>
	public bool TryEMailException(Exception ex, string action, IUrl badurl)
	{
		var doc = BugReportFile.GetExceptionDocument(ex, action, badurl, "");
		var tmpurl = FileSystem.Default.GenerateTemporary("xml");
		FileSystem.Default.WriteUrl(doc.ToString(), tmpurl);
		var text = BugReportFile.GetErrorReport(ex, action, badurl);
		var client = new MailClient(this);
		// Reply message is the error report
		return client.TryEmailDocument(tmpurl, GlobalVariables.CompanyErrorReportEmail, "Error report", text);
	}

	/// <summary>
	/// Runs the web-service call as the thread action of a progress dialog that cannot be closed
	/// and closes itself once the action ends. Only a true dialog result counts as success, which
	/// then shows a confirmation box.
	/// </summary>
	public bool TryUploadToExceptionServer(ErrorReport type, string xml)
	{
		var dlog = new GenericDialog<ThreadProgressDialogPage>(InitMode.InitializeComponent);
		dlog.Page.DialogType = DialogType.NonClosable;
		dlog.Page.AutoClosePostThreadAction = true;
		dlog.Page.ProgressBar.Visibility = Visibility.Visible;
		dlog.Page.ActionBlock.FontWeight = FontWeights.Normal;
		dlog.Page.ActionCaption = "Uploading to Exception Server".Ellipses();
		dlog.Page.ActionCaptionBody = "";
		dlog.Page.ThreadActionName = "Uploading Exception Server";
		dlog.Page.ThreadAction = () =>
		{
			// The binding and endpoint are built in code, with the address taken from
			// WebServiceAddresses.ExceptionServer.
			var binding = new BasicHttpBinding();
			binding.Name = "BasicServices";
			string url = WebServiceAddresses.ExceptionServer;
			var endpoint = new EndpointAddress(url);
			var basic = new BasicWebServiceSoapClient(binding, endpoint);
			// Sends the report type's name, the registry root, the application build and the XML
			// payload.
			basic.SubmitErrorReport(type.ToString(), GlobalVariables.RegistryRoot, System.Windows.Application.Current.GetBuild(), xml);
		};
		if(dlog.Run(this).IsTrue())
		{
			Format("The report was successfully uploaded to the {0} Exception Server".Fmt(GlobalVariables.CompanyShort));
			ConfirmOK();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Proves SQL Compact is usable by loading the library from the application folder and calling
	/// its static connection factory. Any exception there is tracked and the user is prompted. On
	/// OK the download page is opened and the application shuts down. The method returns false
	/// whether or not the user agrees.
	/// </summary>
	public bool CheckSqlCompact(string feature)
	{
		var dllurl = new Url("app:BELRIDOR.LinqSqlLibrary.dll");
		try
		{
			Assembly.LoadFrom(dllurl.ToFileSystemPath());
			AssemblyHelpers.CallStatic<object>("BELRIDOR.LinqSqlLibrary.SqlServerCompactDatabase", "CreateCompactConnection", null);
		}
		catch(Exception)
		{
			ApplicationTracker.Default.TrackNoSqlCompact();
			UM.Format("You need to install \"Microsoft SQL Compact\" to use the '{0}' feature.\n\nClick 'OK' to navigate to Microsoft's download page.".Fmt(feature));
			var dog = UM.ConfirmOKCancel();
			if(dog) 
			{
				UM.TrySendFile(null, new Url("http://www.microsoft.com/Sqlserver/2005/en/us/compact-downloads.aspx"));
				CustomApplication.Current.Shutdown();
			}
			return false;
		}
		return true;
	}

#endregion

#region INTERFACE SECTION

#region BasicSimpleDialogs

	/// <summary>
	/// Dispatcher.Invoke runs the box on the owner's UI thread and blocks the caller until the box
	/// closes. Without an Owner the box opens on the current thread.
	/// </summary>
	public void ConfirmOK()
	{
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ConfirmOK1(null, null)));
		else ConfirmOK1(null, null);
	}

	public void ConfirmOK(string message)
	{   
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ConfirmOK1(message, null)));
		else ConfirmOK1(message, null);
	}

	public void ConfirmOK(string message, string cap)
	{
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ConfirmOK1(message, cap)));
		else ConfirmOK1(message, cap);         
	}

	/// <summary>
	/// The (string)null cast picks the string-caption overload of ReportException1 over the
	/// Exception one, since a bare null would match both.
	/// </summary>
	public void ReportException()
	{   
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ReportException1(null, (string)null)));
		else ReportException1(null, (string)null);       
	}

	public void ReportException(string message)
	{
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ReportException1(message, (string)null)));
		else ReportException1(message, (string)null);      
	}

	public void ReportWarning()
	{
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ReportWarning1(null, null)));
		else ReportWarning1(null, null); 
	}

	public void ReportWarning(string message)
	{   
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ReportWarning1(message, null)));
		else ReportWarning1(message, null); 
	}

	public void ReportWarning(string message, string cap)
	{
		if (Owner != null) Owner.Dispatcher.Invoke(new System.Action(() => ReportWarning1(message, cap)));
		else ReportWarning1(message, cap); 
	}

	/// <summary>
	/// Invoke returns object, so the delegate's bool result is cast back here.
	/// </summary>
	public bool ConfirmOKCancel()
	{   
		if (Owner != null) return (bool)Owner.Dispatcher.Invoke(new Func<bool>(() => ConfirmOKCancel1(null, null)));
		else return ConfirmOKCancel1(null, null);
	}

	public bool ConfirmOKCancel(string message)
	{ 
		if (Owner != null) return (bool)Owner.Dispatcher.Invoke(new Func<bool>(() => ConfirmOKCancel1(message, null)));
		else return ConfirmOKCancel1(message, null);
	}

	public bool ConfirmOKCancel(string message, string cap)
	{   
		if (Owner != null) return (bool)Owner.Dispatcher.Invoke(new Func<bool>(() => ConfirmOKCancel1(message, cap)));
		else return ConfirmOKCancel1(message, cap);
	}

	public bool ConfirmYesNo()
	{   
		if (Owner != null) return (bool)Owner.Dispatcher.Invoke(new Func<bool>(() => ConfirmYesNo1(null, null)));
		else return ConfirmYesNo1(null, null);
	}

	public bool ConfirmYesNo(string message)
	{ 
		if (Owner != null) return (bool)Owner.Dispatcher.Invoke(new Func<bool>(() => ConfirmYesNo1(message, null)));
		else return ConfirmYesNo1(message, null);
	}

	public bool ConfirmYesNo(string message, string cap)
	{  
		if (Owner != null) return (bool)Owner.Dispatcher.Invoke(new Func<bool>(() => ConfirmYesNo1(message, cap)));
		else return ConfirmYesNo1(message, cap);
	}

	/// <summary>
	/// Returns Yes, No or Cancel as is, so callers can handle all three.
	/// </summary>
	public MessageBoxResult ConfirmYesNoCancel()
	{
		if (Owner != null) return (MessageBoxResult)Owner.Dispatcher.Invoke(new Func<MessageBoxResult>(() => ConfirmYesNoCancel1(null, null)));
		else return ConfirmYesNoCancel1(null, null);
	}

	public MessageBoxResult ConfirmYesNoCancel(string message)
	{
		if (Owner != null) return (MessageBoxResult)Owner.Dispatcher.Invoke(new Func<MessageBoxResult>(() => ConfirmYesNoCancel1(message, null)));
		else return ConfirmYesNoCancel1(message, null);
	}

	public MessageBoxResult ConfirmYesNoCancel(string message, string cap)
	{
		if (Owner != null) return (MessageBoxResult)Owner.Dispatcher.Invoke(new Func<MessageBoxResult>(() => ConfirmYesNoCancel1(message, cap)));
		else return ConfirmYesNoCancel1(message, cap);
	}

	
	/// <summary>
	/// Shows Message with Caption, using the caller's buttons, icon, default result and options.
	/// </summary>
	public MessageBoxResult RunMessageBox(MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult def, MessageBoxOptions options)
	{
		if(Owner != null) 
			return (MessageBoxResult)Owner.Dispatcher.Invoke(new Func<MessageBoxResult>(() => RunMessageBox1(buttons, icon, def, options)));
		else return RunMessageBox1(buttons, icon, def, options);
	}


#endregion

#region QuickUsefulFunctions

	/// <summary>
	/// Returns null when the user cancels. The dialog is disposed by the using block once a result
	/// is known.
	/// </summary>
	public IUrl BrowseForFolder(string name, IUrl startupFolder)
	{
		using(var chooser = new CustomFolderBrowserDialog(name))
		{
			chooser.DefaultFolder = startupFolder;
			bool? result = chooser.Run(OwnerControl);
			if(result.IsTrue()) return chooser.SelectedFolder;
			return null;
		}
	}

	public IUrl BrowseForFolder(string name) { return BrowseForFolder(name, null); }

	/// <summary>
	/// Passes Delete and MakeWritable so that an existing target is handled by those actions rather
	/// than failing. Any error is reported and gives false.
	/// </summary>
	public bool TryCopyFile(IUrl src, IUrl target)
	{ LastException = null;
		try { FileSystem.Default.CopyFile(src, target, DeleteOldAction.Delete, ReadOnlyAction.MakeWritable); }
		catch (Exception ex) { ReportOpenableException("Copy file", ex); return false; }
		return true;
	}

	/// <summary>
	/// For a folder, the method recurses into each item from EnumerateAllFiles and returns true
	/// whatever those calls return. Each child's failure is reported on its own.
	/// </summary>
	public bool TryMakeWritable(IUrl target)
	{ LastException = null;
		if(target.DoesFolderExist())
		{
			foreach(var child in FileSystem.Default.EnumerateAllFiles(target))
				TryMakeWritable(child);
			return true;
		}
		// A file that is already writable counts as success and is left untouched.
		if(!FileSystem.Default.IsReadOnly(target)) return true;
		try { FileSystem.Default.SetReadOnly(target, false); }
		catch(Exception ex) { ReportOpenableException("Make file writable", ex); return false; }
		return true;
	}

	public bool TryRecycleFile(IUrl src)
	{ LastException = null;
		if(!src.DoesFileExist() && !src.DoesFolderExist()) return true; // Deleting something that doesn't exist, or doesn't exist now, IS considered a success.
		// Choosing No on the read-only prompt returns false without reporting an error.
		if(FileSystem.Default.IsReadOnly(src))
		{
			Format("The file {0} is marked read-only.\n\nDo you still want to recycle it?", src.ToFileSystemPath());
			bool reply = ConfirmYesNo();
			if(!reply) return false;
		}
		try { FileSystem.Default.Recycle(src); }
		catch(Exception ex) { ReportOpenableException("Recycle file", ex); return false; }
		return true;
	}

	
	/// <summary>
	/// Wraps the application string in a Url and hands it to TrySendFile.
	/// </summary>
	public bool TrySendFileTo(string app, IUrl target)
	{
		return TrySendFile(new Url(app), target);
	}

	// app must be null or .exe
	public bool TrySendFile(IUrl app, IUrl target)
	{ LastException = null;
		try 
		{ 
			FileSystem.Default.SendFile(app, target); 
		}
		catch(Exception ex) { ReportOpenableException("Send file", ex); return false; }
		// Tracking happens only after SendFile succeeds. A null app is passed to tracking through
		// Value.GetStringValue with a null default.
		ApplicationTracker.Default.TrackSendFile(Value.GetStringValue(app, null), target);
		return true;
	}

	/// <summary>
	/// An existing folder is opened by sending it with no application. A missing folder is created
	/// only when createIfMissing is set and the user agrees. It is then opened only if it now
	/// exists, since TryCreateFolder has already reported any failure.
	/// </summary>
	public bool OpenWindowsFolder(IUrl target, bool createIfMissing)
	{
		if(target.DoesFolderExist()) return TrySendFile(null, target);
		if(createIfMissing)
		{
			Format("The folder {0} does not yet exist.\nDo you want to create it?", target.ToFileSystemPath());
			bool result = ConfirmYesNo();
			if(!result) return false;
			TryCreateFolder(target);
			if(target.DoesFolderExist()) return TrySendFile(null, target);
		}
		return false;
	}

	/// <summary>
	/// Failures are reported through ReportOpenableException and give false.
	/// </summary>
	public bool TryCreateFolder(IUrl target)
	{ LastException = null;
		try { FileSystem.Default.CreateFolder(target); }
		catch(Exception ex) { ReportOpenableException("Create folder", ex); return false;  }
		return true;
	}

	public bool TryDeleteFolder(IUrl target)
	{ LastException = null;
		try { FileSystem.Default.DeleteFolder(target); }
		catch(Exception ex) { ReportOpenableException("Delete folder", ex); return false; }
		return true;
	}

	/// <summary>
	/// The stream is written to target. Failures are reported through ReportOpenableException and
	/// give false.
	/// </summary>
	public bool TryWriteUrl(MemoryStream mem, IUrl target)
	{ LastException = null;
		try { FileSystem.Default.WriteUrl(mem, target); }
		catch(Exception ex) { ReportOpenableException("Write file", ex); return false; }
		return true;
	}

#endregion
#endregion
}
}
