/*
 * Status bar with three text parts (overall, main, secondary) beside a close button that toggles
 * the bar. Each part keeps its current text, a stack so a pushed message can later be popped back
 * to the previous text, and an optional timer that blanks the part four seconds after an
 * auto-reset message. Every write goes through SetStatusPart, which cancels that part's pending
 * auto-reset, so a newer message is never wiped by an older timer. While an auto-reset is pending,
 * a pop still removes the saved text but does not show it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class StatusBar : System.Windows.Controls.DockPanel, IConsoleStatusBar
		{
		public Label MainPart;
		public Label SecondaryPart;
		public Label OverallPart;
		public Button CloseButton;
		/// <summary>
		/// The explicit interface member returns the element's own WPF Dispatcher, so interface
		/// callers can marshal updates onto the UI thread.
		/// </summary>
		Dispatcher IConsoleStatusBar.Dispatcher
			{
			get { return Dispatcher; }
			}

		/// <summary>
		/// Current texts are null until first set; a push saves a null text as "".
		/// </summary>
		string _mCurrentMainStatus;
		string _mCurrentOverallStatus;
		string _mCurrentSecondaryStatus;
		/// <summary>
		/// The _mClear fields hold the text of a pending auto-reset; non-null means that part's
		/// timer is still running.
		/// </summary>
		string _mClearMainStatus;
		DispatcherTimer _mMainClearStatusTimer;
		string _mClearSecondaryStatus;
		DispatcherTimer _mClearSecondaryStatusTimer;
		string _mClearOverallStatus;
		DispatcherTimer _mClearOverallStatusTimer;
		Stack<string> _mMainStatusStack = new Stack<string>();
		Stack<string> _mSecondaryStatusStack = new Stack<string>();
		Stack<string> _mOverallStatusStack = new Stack<string>();

		public StatusBar()
			{
			InitializeComponent();
			}


		/// <summary>
		/// The close button docks left; the labels have no dock set, so they also stack left in
		/// order, and the last one, SecondaryPart, fills the remaining width.
		/// </summary>
		protected virtual void InitializeComponent()
			{
			HorizontalAlignment = HorizontalAlignment.Stretch;

			CloseButton = new CloseButton();
			CloseButton.Command = new WindowToggleStatusBarCommand();

			DockPanel.SetDock(CloseButton, Dock.Left);
			Children.Add(CloseButton);

			OverallPart = new Label();
			OverallPart.Content = "";
			Children.Add(OverallPart);

			MainPart = new Label();
			MainPart.Content = "<status bar>";
			Children.Add(MainPart);

			SecondaryPart = new Label();
			SecondaryPart.Content = "";
			Children.Add(SecondaryPart);

			}
		/// <summary>
		/// Each tick handler stops its timer and drops the pending marker before blanking the part;
		/// SetStatusPart then discards the timer reference.
		/// </summary>
		void ClearMainStatusTimer(object sender, EventArgs e)
			{
			_mMainClearStatusTimer.Stop();
			_mClearMainStatus = null;
			SetStatus("");
			}
		void OnClearOverallStatusTimer(object sender, EventArgs e)
			{
			_mClearOverallStatusTimer.Stop();
			_mClearOverallStatus = null;
			SetOverallStatus("");
			}
		void OnClearSecondaryStatusTimer(object sender, EventArgs e)
			{
			_mClearSecondaryStatusTimer.Stop();
			_mClearSecondaryStatus = null;
			SetSecondaryStatus("");
			}
		public virtual void PopOverallStatus()
			{
			// Popping does nothing when the part was never set or nothing has been pushed.
			if (_mCurrentOverallStatus == null) return;
			if (_mOverallStatusStack.Count == 0) return;
			string s = _mOverallStatusStack.Pop();
			// The popped text is discarded rather than shown while an auto-reset message is
			// pending; the part simply goes blank when its timer fires.
			if (_mClearOverallStatus != null) return;
			SetOverallStatus(s);
			}
		public virtual void PopSecondaryStatus()
			{
			if (_mCurrentSecondaryStatus == null) return;
			if (_mSecondaryStatusStack.Count == 0) return;
			string s = _mSecondaryStatusStack.Pop();
			if (_mClearSecondaryStatus != null) return;
			SetSecondaryStatus(s);
			}
		public virtual void PopStatus()
			{
			if (_mCurrentMainStatus == null) return;
			if (_mMainStatusStack.Count == 0) return;
			string s = _mMainStatusStack.Pop();
			if (_mClearMainStatus != null) return;
			SetStatus(s);
			}

		public virtual void PushOverallStatus(string text)
			{
			if (_mCurrentOverallStatus == null)
				_mOverallStatusStack.Push("");
			else
				_mOverallStatusStack.Push(_mCurrentOverallStatus);
			SetOverallStatus(text);
			}
		public virtual void PushSecondaryStatus(string text)
			{

			if (_mCurrentSecondaryStatus == null)
				_mSecondaryStatusStack.Push("");
			else
				_mSecondaryStatusStack.Push(_mCurrentSecondaryStatus);
			SetSecondaryStatus(text);
			}

		public virtual void PushStatus(string text)
			{
			// A part never set is saved as "", so the matching pop restores a blank part.
			if (_mCurrentMainStatus == null)
				_mMainStatusStack.Push("");
			else
				_mMainStatusStack.Push(_mCurrentMainStatus);
			SetStatus(text);
			}
		public virtual void SetAutoResetOverallStatus(string text)
			{
			SetOverallStatus(text);
			// The marker is set only after SetOverallStatus, because SetStatusPart clears it and
			// stops any earlier timer.
			_mClearOverallStatus = text;
			// A fresh four-second timer is created on each call; the previous one was already
			// stopped by SetStatusPart.
			_mClearOverallStatusTimer = new DispatcherTimer();
			_mClearOverallStatusTimer.Interval = new TimeSpan(0, 0, 4);
			_mClearOverallStatusTimer.Tick += OnClearOverallStatusTimer;
			_mClearOverallStatusTimer.Start();
			}
		public virtual void SetAutoResetSecondaryStatus(string text)
			{
			SetSecondaryStatus(text);
			_mClearSecondaryStatus = text;
			_mClearSecondaryStatusTimer = new DispatcherTimer();
			_mClearSecondaryStatusTimer.Interval = new TimeSpan(0, 0, 4);
			_mClearSecondaryStatusTimer.Tick += OnClearSecondaryStatusTimer;
			_mClearSecondaryStatusTimer.Start();
			}
		public virtual void SetAutoResetStatus(string text)
			{
			SetStatus(text);
			_mClearMainStatus = text;
			_mMainClearStatusTimer = new DispatcherTimer();
			_mMainClearStatusTimer.Interval = new TimeSpan(0, 0, 4);
			_mMainClearStatusTimer.Tick += ClearMainStatusTimer;
			_mMainClearStatusTimer.Start();
			}
		public virtual void SetOverallStatus(string text)
			{
			SetStatusPart(StatusPart.Overall, text);
			}
		public virtual void SetSecondaryStatus(string text)
			{
			SetStatusPart(StatusPart.Secondary, text);
			}
		public virtual void SetStatus(string text)
			{
			SetStatusPart(StatusPart.Main, text);
			}
		public virtual void SetStatus(string format, params object[] args)
			{
			var text = format;
			// With null args the format string is shown as given, without formatting.
			if (args != null) text = string.Format(format, args);
			SetStatusPart(StatusPart.Main, text);
			}

		public virtual void SetStatusPart(StatusPart part, string text)
			{
			if (part == StatusPart.Main)
				{

				// Stopping the timer here cancels a pending auto-reset, so the new text is not
				// blanked by it.
				if (_mMainClearStatusTimer != null)
					{
					_mMainClearStatusTimer.Stop();
					_mMainClearStatusTimer = null;
					_mClearMainStatus = null;
					}
				_mCurrentMainStatus = text;
				MainPart.Content = _mCurrentMainStatus;
				}
			if (part == StatusPart.Secondary)
				{
				if (_mClearSecondaryStatusTimer != null)
					{
					_mClearSecondaryStatusTimer.Stop();
					_mClearSecondaryStatusTimer = null;
					_mClearSecondaryStatus = null;
					}
				_mCurrentSecondaryStatus = text;
				SecondaryPart.Content = _mCurrentSecondaryStatus;
				}
			if (part == StatusPart.Overall)
				{
				if (_mClearOverallStatusTimer != null)
					{
					_mClearOverallStatusTimer.Stop();
					_mClearOverallStatusTimer = null;
					_mClearOverallStatus = null;
					}
				_mCurrentOverallStatus = text;
				OverallPart.Content = _mCurrentOverallStatus;
				}
			}



		}
	}
