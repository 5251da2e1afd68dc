using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
/// <summary>
/// Hands a message (subject, text, recipients, attached files) to the user's e-mail program
/// through Simple MAPI, which opens it for the user to review and send.
/// </summary>
public class MailClient : ResponderController
{
	const int MAPI_LOGON_UI = 0x1;
	const int MAPI_DIALOG = 0x8;
	const int MAPI_TO = 1;
	const int SUCCESS_SUCCESS = 0;
	const int MAPI_USER_ABORT = 1;

	/// <summary>
	/// Field order and types must match the native Simple MAPI structures. Passing it as a class
	/// marshals it as a pointer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	class MapiMessage
	{
		public int ulReserved;
		public string lpszSubject;
		public string lpszNoteText;
		public string lpszMessageType;
		public string lpszDateReceived;
		public string lpszConversationID;
		public int flFlags;
		public IntPtr lpOriginator;
		public int nRecipCount;
		public IntPtr lpRecips;
		public int nFileCount;
		public IntPtr lpFiles;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	class MapiRecipDesc
	{
		public int ulReserved;
		public int ulRecipClass;
		public string lpszName;
		public string lpszAddress;
		public int ulEIDSize;
		public IntPtr lpEntryID;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	class MapiFileDesc
	{
		public int ulReserved;
		public int flFlags;
		public int nPosition;
		public string lpszPathName;
		public string lpszFileName;
		public IntPtr lpFileType;
	}

	[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
	static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

	/// <summary>
	/// The owner is passed to the base, which supplies Window, UM and LastException used below.
	/// </summary>
	public MailClient(UIElement owner) : base(owner)
	{
	}

	/// <summary>Opens a new message with the subject and text in the user's e-mail program.</summary>
	public bool TryOpenMailClient(string subject, string text)
	{
		// An empty file list and no recipients give a blank message with only the subject and
		// text.
		return TryEmailDocuments(new IUrlList(), null, subject, text);
	}

	/// <summary>Opens a new message with the file attached.</summary>
	public bool TryEmailDocument(IUrl file)
	{
		// The file name is used as the subject.
		return TryEmailDocument(file, null, file.Name, null);
	}

	public bool TryEmailDocument(IUrl file, string recipients, string subject, string text)
	{
		var files = new IUrlList();
		files.Add(file);
		return TryEmailDocuments(files, recipients, subject, text);
	}

	/// <summary>
	/// Opens a new message to the recipients (separated by ';' or ',') with the files attached.
	/// Returns false if the user cancelled it or it could not be handed over.
	/// </summary>
	public bool TryEmailDocuments(IUrlList files, string recipients, string subject, string text)
	{
		LastException = null;
		// Null recipients give no recipients. Entries are trimmed and blanks dropped, so "a@x;
		// ,b@y" gives the two addresses "a@x" and "b@y".
		var addresses = (recipients ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
		var message = new MapiMessage { lpszSubject = subject, lpszNoteText = text };
		try
		{
			// Each count is set together with its array, so the finally block frees exactly what
			// was allocated.
			message.nRecipCount = addresses.Count;
			// The address carries the SMTP address type, so the mail program does not have to
			// resolve the name.
			message.lpRecips = AllocArray(addresses.Select(a => new MapiRecipDesc { ulRecipClass = MAPI_TO, lpszName = a, lpszAddress = "SMTP:" + a }));
			message.nFileCount = files.Count;
			// A position of -1 attaches the file without placing it in the message text.
			message.lpFiles = AllocArray(files.Select(f => new MapiFileDesc { nPosition = -1, lpszPathName = f.ToFileSystemPath(), lpszFileName = f.Name }));

			// Without a window the dialog has no owner.
			IntPtr hwnd = Window != null ? new WindowInteropHelper(Window).Handle : IntPtr.Zero;
			// MAPI_DIALOG shows the message for the user to review instead of sending it directly.
			// MAPI_LOGON_UI allows a logon prompt.
			int result = MAPISendMail(IntPtr.Zero, hwnd, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
			if (result == SUCCESS_SUCCESS) return true;
			// A cancel by the user returns false without a warning.
			if (result == MAPI_USER_ABORT) return false;
			UM.Format("The message could not be handed to your e-mail program (MAPI error {0}).\n\nPlease check that an e-mail program is set up as the default one.".Fmt(result));
			UM.ReportWarning();
			return false;
		}
		catch (Exception ex)
		{
			UM.ReportOpenableException("E-mail message", ex);
			return false;
		}
		finally
		{
			// Runs even if the call throws. Both arrays are freed here.
			FreeArray(message.lpRecips, typeof(MapiRecipDesc), message.nRecipCount);
			FreeArray(message.lpFiles, typeof(MapiFileDesc), message.nFileCount);
		}
	}

	/// <summary>
	/// Copies the items into one unmanaged block laid out as a native array. An empty sequence
	/// gives IntPtr.Zero, and the matching count is 0.
	/// </summary>
	static IntPtr AllocArray<T>(IEnumerable<T> items) where T : class
	{
		var list = items.ToList();
		if (list.Count == 0) return IntPtr.Zero;
		int size = Marshal.SizeOf(typeof(T));
		IntPtr block = Marshal.AllocHGlobal(size * list.Count);
		for (int i = 0; i < list.Count; i++)
			Marshal.StructureToPtr(list[i], IntPtr.Add(block, i * size), false);
		return block;
	}

	/// <summary>
	/// Frees the strings marshalled into each element before the block itself. IntPtr.Zero is
	/// ignored, so empty arrays need no special case.
	/// </summary>
	static void FreeArray(IntPtr block, Type type, int count)
	{
		if (block == IntPtr.Zero) return;
		int size = Marshal.SizeOf(type);
		for (int i = 0; i < count; i++)
			Marshal.DestroyStructure(IntPtr.Add(block, i * size), type);
		Marshal.FreeHGlobal(block);
	}
}
}
