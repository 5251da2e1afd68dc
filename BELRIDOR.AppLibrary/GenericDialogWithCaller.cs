using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// GenericDialogWithCaller is a GenericDialog <see cref="GenericDialog{T}"/> that also contains
	/// a back pointer to the Pane that created it.
	/// </summary>
	public class GenericDialogWithCaller<T, T2> : GenericDialog<T>
		where T : DialogPageBase, new()
		where T2 : Pane
	{
		/// <summary>
		/// Create a GenericDialogWithCaller
		/// </summary>
		public GenericDialogWithCaller(T2 caller)
		{
			// Caller is set on the page before InitializeComponent runs, so the page's
			// initialization can already see the creating pane.
			_mPage.Caller = caller;
			InitializeComponent();
		}

		/// <summary>
		/// Initialize the component
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}
		/// <summary>
		/// Complete the initialization of the component
		/// </summary>
		protected override void EndInitializeComponent1()
		{
			base.EndInitializeComponent1();
		}
	}
}
