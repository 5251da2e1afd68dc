/*
 * Exposes the dialog's Apply, Cancel, OK, Next and Previous buttons as read-only properties so
 * host code can wire or change them. The fields behind them are set by InitializeComponent in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BELRIDOR.AppLibrary
{
	public partial class OkCancelButtonControl : UserControl
	{
		public Button ApplyButton { get { return _mApply; } }
		public Button CancelButton { get { return _mCancel; } }
		public Button OkButton { get { return _mOK; } }
	
		public Button NextButton { get { return _mNext; } }
		public Button PreviousButton { get { return _mPrevious; } }

		public OkCancelButtonControl ()
		{
			InitializeComponent();
		}

	}
}
