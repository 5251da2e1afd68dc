/*
 * Shows one or more DialogPageBase pages in a modal window. A single page becomes the content
 * directly, while several are placed in a TabbedDialogPane. The constructor initializes every page
 * and sizes the window from the first page. EndInitializeComponent1 then builds the content, docks
 * an OkCancelButtonControl, derives RegistryRoot and adjusts the buttons by the first page's
 * DialogType. Run shows the dialog: it tracks it on UserMessenger.ModalStack around ShowDialog,
 * and the button clicks it routes to CommonClickHandler set DialogResult and ExtendedDialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class Dialog : CustomWindow
	{
		/// <summary>
		/// Backing field for AcceptBar; the setter removes the previous control from BottomDock
		/// before docking the new one, so at most one bar is docked through this property.
		/// </summary>
		UserControl _mAcceptBar;
		/// <summary>
		/// The first page; it supplies the background, startup size, title fallback, DialogType and
		/// size part of the registry key even when several pages are tabbed.
		/// </summary>
		protected DialogPageBase _mPage;
		protected DialogPageBase[] _mPages;

		public ExtendedDialogResult ExtendedDialogResult { get; set; }

		public string OkButtonText { get; set; }

		public UserControl AcceptBar
		{
			get { return _mAcceptBar; }
			set
			{
				if (_mAcceptBar != null)
					BottomDock.Children.Remove(_mAcceptBar);

				_mAcceptBar = value;

				if (value != null)
				{
					// Padding is taken from ContentMargin at assignment time, so changing
					// ContentMargin later does not update an already docked bar.
					value.Padding = new Thickness(ContentMargin, ContentMargin, ContentMargin, ContentMargin);
					BottomDock.Children.Add(value);
				}
			}
		}

		double _mContentMargin = 12.0;

		/// <summary>Gets or sets the equal margin width between the window border and the window content.</summary>
		public double ContentMargin { get { return _mContentMargin; } set { _mContentMargin = value; } }

		// shortcuts

		public DialogPageBase Page
		{
			get { return ContentPanel as DialogPageBase; }  // may be null when deriving and building your own content in the derived dialog
			set { ContentPanel = value; }
		}

		public TabbedDialogPane TabbedDialogPane
		{
			// Null when the content is a single page; EndInitializeComponent1 and Run use this to
			// tell the tabbed layout from the single-page one.
			get { return ContentPanel as TabbedDialogPane; }
			set { ContentPanel = value; }
		}

		public Dialog(params DialogPageBase[] pages)
			: this(InitMode.None, pages)
		{
		}

		/// <summary>
		/// At least one page is required, since pages[0] is read without a check.
		/// </summary>
		public Dialog(InitMode inititializeComponent, params DialogPageBase[] pages)
		{
			_mPage = pages[0];
			_mPages = pages;

			foreach (DialogPageBase page in pages)
				page.InitializeComponent();

			EnableBottomDock = true;
			EnableStatusBar = false;
			EnableMenu = false;
			Background = _mPage.Background;

			ShowInTaskbar = false;
			ResizeMode = ResizeMode.CanResizeWithGrip;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// A page with a StartupSize fixes the window size (for example 400 by 300) with manual
			// sizing; otherwise the window sizes itself to its content.
			if (_mPage.StartupSize != null)
			{
				var size = _mPage.StartupSize.Value;

				StartupSize = _mPage.StartupSize;

				SizeToContent = SizeToContent.Manual;
				Height = size.Height;
				Width = size.Width;
			}
			else
				SizeToContent = SizeToContent.WidthAndHeight;

			// With InitMode.None the component is built later, when Run finds
			// HasInitializedComponent false.
			if (inititializeComponent == InitMode.InitializeComponent)
				InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void EndInitializeComponent1()
		{
			if (_mPages.Length == 1)
				Page = _mPage;
			else
			{
				ContentPanel = new TabbedDialogPane();
				TabbedDialogPane.PageSelector.SetPages(_mPages);
			}

			// The bar must be assigned before OkButtonText is applied, because OkButton reads
			// through OkCancelBar and is null until then.
			AcceptBar = new OkCancelButtonControl();

			if (OkButtonText != null)
				OkButton.Content = OkButtonText;

			base.EndInitializeComponent1();

			// This size only feeds the registry key. With a 400 by 300 StartupSize and a tabbed
			// pane whose margins are 10 on each side, the key uses 400 + 100 + 20 = 520 by 300 +
			// 20 = 320.
			var size = new Size(_mPage.Width, _mPage.Height);

			if (_mPage.StartupSize != null)
			{
				size = _mPage.StartupSize.Value;

				if (TabbedDialogPane != null)
				{
					size.Width += 100.0;

					size.Width += TabbedDialogPane.Margin.Left + TabbedDialogPane.Margin.Right;
					size.Height += TabbedDialogPane.Margin.Top + TabbedDialogPane.Margin.Bottom;
				}
			}

			// Joining the ToString of every page makes the key differ for each set of pages, while
			// the title is kept out of it.
			var dn = "";
			foreach (var page in _mPages)
				dn += page.ToString();

			RegistryRoot = Name + "_" + dn + "_" + size.Width + "_" + size.Height; // title and caption cannot be used for registry root - may change!

			if (Title.IsNull() && (_mPage.HeaderTitle.IsNotNull()))
				Title = _mPage.HeaderTitle;

			// StandardOKCancel, like any value not listed, leaves the bar exactly as created.
			switch (_mPage.DialogType)
			{
				case DialogType.Close: MakeCloseDialog(); break;
				case DialogType.Cancel: MakeCancelDialog(); break;
				case DialogType.OK: MakeOKDialog(); break;
				case DialogType.Wizard: MakeWizardDialog(); break;
				case DialogType.NonClosable: MakeNonClosableDialog(); break;
				case DialogType.StandardOKCancel: break;
			}
		}

		/// <summary>
		/// Each button is null-checked because the accessors return null when AcceptBar is not an
		/// OkCancelButtonControl.
		/// </summary>
		public void MakeWizardDialog()
		{
			if (PreviousButton != null)
				PreviousButton.Visibility = Visibility.Visible;
			if (NextButton != null)
				NextButton.Visibility = Visibility.Visible;
			if (OkButton != null)
				OkButton.Visibility = Visibility.Visible;
			if (ApplyButton != null)
				ApplyButton.Visibility = Visibility.Collapsed;
			if (CancelButton != null)
				CancelButton.Visibility = Visibility.Visible;
		}

		public void MakeCloseDialog()
		{
			if (OkButton != null)
				OkButton.Visibility = Visibility.Collapsed;
			if (ApplyButton != null)
				ApplyButton.Visibility = Visibility.Collapsed;
			// The cancel button stays visible and only its caption changes, so it becomes the
			// single way out.
			if (CancelButton != null)
				CancelButton.Content = SharedStrings.DialogClose;
		}

		public void MakeOKDialog()
		{
			if (CancelButton != null)
				CancelButton.Visibility = Visibility.Collapsed;
			if (ApplyButton != null)
				ApplyButton.Visibility = Visibility.Collapsed;
		}

		public void MakeCancelDialog()
		{
			if (OkButton != null)
				OkButton.Visibility = Visibility.Collapsed;
			if (ApplyButton != null)
				ApplyButton.Visibility = Visibility.Collapsed;
		}

		public void MakeNonClosableDialog()
		{
			if (OkButton != null)
				OkButton.Visibility = Visibility.Collapsed;
			if (ApplyButton != null)
				ApplyButton.Visibility = Visibility.Collapsed;
			if (CancelButton != null)
				CancelButton.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// These accessors forward to OkCancelBar and return null when a derived dialog sets a
		/// different AcceptBar.
		/// </summary>
		public Button ApplyButton
		{
			get { return (OkCancelBar != null) ? OkCancelBar.ApplyButton : null; }
		}

		public Button CancelButton
		{
			get { return (OkCancelBar != null) ? OkCancelBar.CancelButton : null; }
		}

		public Button OkButton
		{
			get { return (OkCancelBar != null) ? OkCancelBar.OkButton : null; }
		}

		public Button PreviousButton
		{
			get { return (OkCancelBar != null) ? OkCancelBar.PreviousButton : null; }
		}

		public Button NextButton
		{
			get { return (OkCancelBar != null) ? OkCancelBar.NextButton : null; }
		}


		public OkCancelButtonControl OkCancelBar
		{
			get { return AcceptBar as OkCancelButtonControl; }
		}


		/// <summary>
		/// Return on key-up accepts the dialog from single-line text boxes and password boxes. A
		/// TextBox with AcceptsReturn keeps the key for new lines. A RichTextBox is a TextBoxBase
		/// but not a TextBox, so Return in it also accepts.
		/// </summary>
		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			base.OnPreviewKeyUp(e);

			if (e.Key == Key.Return)
			{
				if (e.OriginalSource is System.Windows.Controls.Primitives.TextBoxBase)
				{
					TextBox tb = e.OriginalSource as TextBox;

					if (tb != null && tb.AcceptsReturn == true)
						return;

					e.Handled = true;
					DialogResult = true;
				}
				else if (e.OriginalSource is PasswordBox)
				{
					e.Handled = true;
					DialogResult = true;
				}
			}
		}

		/// <summary>
		/// Static so pages can attach it to their own elements; it walks up the visual tree from
		/// the event source to the hosting Dialog and accepts it.
		/// </summary>
		public static void CommonAcceptHandler(object sender, RoutedEventArgs e)
		{
			FrameworkElement src = e.OriginalSource as FrameworkElement;
			var dlg = src.FindVisualAncestorOrSelf<Dialog>();

			dlg.DialogResult = true;
		}

		/// <summary>
		/// Dispatches on the clicked element's Name. In each case, a button Tag holding an
		/// ExtendedDialogResult overrides the default extended result for that case.
		/// </summary>
		void CommonClickHandler(object sender, RoutedEventArgs e)
		{
			FrameworkElement btn = e.OriginalSource as FrameworkElement;

			if (btn == null)
				return;

			switch (btn.Name)
			{
				case "_mApply":

					e.Handled = true;
					DialogResult = true;

					if (DialogResult != null)
					{
						if (btn.Tag is ExtendedDialogResult)
							ExtendedDialogResult = (ExtendedDialogResult)btn.Tag;
						else
							ExtendedDialogResult = ExtendedDialogResult.Apply;

						Close();
					}

					break;

				case "_mOK":

					e.Handled = true;
					DialogResult = true;

					if (DialogResult != null)
					{
						if (btn.Tag is ExtendedDialogResult)
							ExtendedDialogResult = (ExtendedDialogResult)btn.Tag;
						else
							ExtendedDialogResult = ExtendedDialogResult.OK;

						Close();
					}
					break;

				case "_mYes":

					e.Handled = true;
					DialogResult = true;

					if (DialogResult != null)
					{
						if (btn.Tag is ExtendedDialogResult)
							ExtendedDialogResult = (ExtendedDialogResult)btn.Tag;
						else
							ExtendedDialogResult = ExtendedDialogResult.Yes;

						Close();
					}
					break;

				case "_mNo":

					e.Handled = true;
					DialogResult = false;

					if (DialogResult != null)
					{
						if (btn.Tag is ExtendedDialogResult)
							ExtendedDialogResult = (ExtendedDialogResult)btn.Tag;
						else
							ExtendedDialogResult = ExtendedDialogResult.No;

						Close();
					}
					break;

				case "_mCancel":

					e.Handled = true;
					// Setting a null DialogResult does not end ShowDialog, so Close is called
					// unconditionally here, unlike the other cases.
					DialogResult = null;

					if (btn.Tag is ExtendedDialogResult)
						ExtendedDialogResult = (ExtendedDialogResult)btn.Tag;
					else
						ExtendedDialogResult = ExtendedDialogResult.Cancel;

					Close();
					break;
			}
		}

		/// <summary>
		/// If no result is set yet, it assigns the given one, which ends ShowDialog for a non-null
		/// value; if a result already exists, it closes the window instead.
		/// </summary>
		public void CloseWithResult(bool? ok)
		{
			if (DialogResult == null)
			{
				DialogResult = ok;
			}
			else
				Close();
		}

		protected override void LoadSettings1()
		{
			base.LoadSettings1();
		}

		/// <summary>Shows the dialog synchronously.</summary>
		public bool? Run(UIElement caller)
		{
			// The caller type chooses the owner. An arbitrary element is resolved through its
			// enclosing Pane, which is also stored as Caller.
			if (caller is Window)
				return Run((Window)caller);
			else if (caller == null)
				return Run((Window)null);
			else if (caller is UserMessenger)
				return Run(((UserMessenger)caller).Owner);
			else
			{
				var pane = caller.FindVisualAncestorOrSelf<Pane>();
				Caller = pane;

				bool? ret = Run((Window)pane.CustomWindow);

				// An exception captured by the page on another thread is rethrown here, wrapped
				// with the same message, once the dialog has closed.
				if (Page != null && Page.ThreadRealException != null && Page.RethrowThreadExceptions)
					throw new Exception(Page.ThreadRealException.Message, Page.ThreadRealException);

				return ret;
			}
		}

		public bool? Run(Window refw)
		{
			// Initialization must come first so that Page, TabbedDialogPane and OkButton exist
			// before the title and caption are applied.
			if (HasInitializedComponent == false)
				InitializeComponent();

			if (Page != null)
			{
				// Title priority runs from the single page's DialogTitle to the first tab's
				// DialogTitle, then to the title of the command found for refw.
				if (Page.DialogTitle.IsNotNull())
					Title = Page.DialogTitle;

				if (Page.DialogOkCaption.IsNotNull())
					OkButton.Content = Page.DialogOkCaption;
			}
			else if (TabbedDialogPane != null)
			{
				if (_mPages[0].DialogTitle.IsNotNull())
					Title = _mPages[0].DialogTitle;
			}
			else
			{
				Command csp = Custom.FindExecutingCommand(refw);

				if (csp != null && csp.DialogTitle.IsNotNull())
					Title = csp.DialogTitle;
			}

			// A window cannot own itself, so Owner is set only for a different window.
			if (refw != this)
				Owner = refw;

			if (refw is CustomWindow)
				HelpSystemPaneOwner = refw as CustomWindow;

			AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(CommonClickHandler));

			this.LoadSettings();

			try
			{
				// Modal bookkeeping is pushed before showing, and the finally block undoes it on
				// every path, including a reported exception.
				UserMessenger.ModalStack.Push(this);
				++UserMessenger.CurrentModalOpenCount;
				IsModal = true;

				if (Page != null)
				{
					// Only the single page, or the currently selected tab, loads its initial
					// values from its PropertyBag before showing.
					if (Page.PropertyBag != null)
						Page.InitialLoadFromBagCore();
				}
				else if (TabbedDialogPane != null && TabbedDialogPane.PageSelector.SelectedPage != null && TabbedDialogPane.PageSelector.SelectedPage.PropertyBag != null)
				{
					TabbedDialogPane.PageSelector.SelectedPage.InitialLoadFromBagCore();
				}

				if (Page != null && Page.EnableCompileOnLoad)
					Page.CompileContent();

				bool? ret = ShowDialog();

				return ret;
			}
			catch (Exception exc)
			{
				((refw as CustomWindow) ?? this).UM.ReportOpenableException("Running dialog", exc);
			}
			finally
			{
				IsModal = false;

				// Shared persistent settings are saved after every run, whatever the result.
				PersistentSettings.Shared.Save();

				UserMessenger.ModalStack.Pop();
				--UserMessenger.CurrentModalOpenCount;
			}

			return null;
		}

		// save settings;

		protected override void SaveSettings1()
		{
			base.SaveSettings1();
		}

		public override void BuildContextMenu(ContextMenu menu)
		{
			// Adds size reset and advanced commands; the debug command is added only when
			// GlobalVariables.IsInDebugMode is set.
			new WindowResetSizeCommand().AddTo(menu, this);

			Command.AddSeparator(menu);
			new MenuMiscAdvancedCommand().AddTo(menu, this);

			if (GlobalVariables.IsInDebugMode)
			{
				Command.AddSeparator(menu);
				new MenuContextDebugCommand().AddTo(menu, this);
			}
		}

		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
	}
}
