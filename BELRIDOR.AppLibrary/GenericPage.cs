/*
 * Wraps Dialog around a single newly constructed page of type T and exposes that page typed as T
 * through Page.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	public class GenericDialog<T> : Dialog where T : DialogPageBase,new()
	{
		public new T Page
		{
			get { return (T)ContentPanel; }
			set { ContentPanel = value; }
		}

		public GenericDialog()
			: base(new T ())
		{
		}

		public GenericDialog(InitMode initialize)
			: base(initialize, new T ())
		{
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void EndInitializeComponent1()
		{
			base.EndInitializeComponent1();
		}
	}
}
