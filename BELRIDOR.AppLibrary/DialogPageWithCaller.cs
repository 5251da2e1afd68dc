/*
 * Gives a DialogPage a caller typed as a specific Pane subtype by casting through the base Caller
 * property; when the caller is an Editor, the page shares its OperationManager.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using M=Microsoft.Win32;


namespace BELRIDOR.AppLibrary
{
	public class DialogPageWithCaller<T, T2> : DialogPage<T> where T: FrameworkElement, new() where T2: Pane
	{
		#region Properties

		public new T2 Caller { get { return (T2)base.Caller; } set { base.Caller = (Pane)value; } }

		#endregion
		#region Constructors

		public DialogPageWithCaller()
		{
		}

		public DialogPageWithCaller(T2 caller)
		{
			Caller = caller;

			if (caller is Editor)
				OperationManager = (caller as Editor).OperationManager;
		}
		#endregion
	}
}
