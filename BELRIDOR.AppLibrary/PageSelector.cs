/*
 * Hosts dialog pages either as tabs of a TabControl or, in wizard style, one page at a time in a
 * grid. Page-list and style changes go through Reconfigure, which rebuilds the visual children.
 * SetPages and AddPage wrap that work in BeginLoad/EndLoad, so selection events raised during the
 * rebuild only record the current page. On a real selection change RaiseSelected tracks previous
 * and current pages, compiles and loads the page once, sets focus and raises SelectedPageChanged.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Runtime.Remoting.Contexts;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class PageSelector : DockPanel
	{
		private List<DialogPageBase> _mPages = new List<DialogPageBase>();
		public event EventHandler SelectedPageChanged;
		public DialogPageBase PreviousPage { get; private set; }
		DialogPageBase CurrentPage { get; set; }
		public PropertyBag PropertyBag { get; set; }
		TabControl _mTabControl = new TabControl();
		public TabControl TabControl 
		{
			get { return _mTabControl; }
		}
		Grid _mBody = new Grid();

		public IEnumerable<DialogPageBase> Pages
		{
			get { return _mPages; }
		}
		public IEnumerable<DialogPageBase> EnabledPages
		{
			get { return Pages.Where(p => p.IsEnabled); }
		}
		/// <summary>
		/// Same as EnabledPages, so disabled pages get no tab and do not count toward Reconfigure's
		/// page count.
		/// </summary>
		public IEnumerable<DialogPageBase> VisiblePages
		{
			get { return EnabledPages; }
		}
		public DialogPageBase SelectedPage
		{
			get
			{
				// In wizard style the selected page is whatever sits first in the body grid; in
				// tab styles it is the content of the selected tab.
				switch (this.SelectorStyle)
				{
					case PageSelectorStyle.Wizard:
					{
						var first = _mBody.Children.OfType<UIElement>().FirstOrDefault();
						if (first == null) return null;
						return (DialogPageBase)first;
					}
					default:
						var x = (TabItem)_mTabControl.SelectedItem;
						if (x == null) return null;
						return (DialogPageBase)x.Content;
				}
			}
			set
			{
				// Wizard style swaps the body content and raises the selection itself; tab styles
				// only mark the matching tab and let SelectionChanged raise it, and a page without
				// a tab is ignored.
				if (SelectedPage == value) return;
				switch (this.SelectorStyle)
				{
					case PageSelectorStyle.Wizard:
						_mBody.Children.Clear();
						if (value != null)
						{
							_mBody.Children.Add(value);
						}
						RaiseSelected();
						break;
					default:
						foreach (TabItem x in _mTabControl.Items)
						{
							if (x.Content == value)
							{
								x.IsSelected = true;
								break;
							}
						}
						break;
				}
			}
		}

		PageSelectorStyle _mSelectorStyle;
		public PageSelectorStyle SelectorStyle
		{
			get
			{
				return _mSelectorStyle;
			}
			set
			{
				_mSelectorStyle = value;
				this.Reconfigure();
			}
		}


		public PageSelector()
		{
			InitializeComponent();
		}
		protected virtual void InitializeComponent()
		{
			_mTabControl.Margin = new Thickness(16);
			_mTabControl.Padding = new Thickness(0);
			_mTabControl.SelectionChanged += _mTabControl_SelectionChanged;
		}
		void _mTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles up from selectors nested inside the pages, so only events
			// from this TabControl are handled.
			if (e.OriginalSource != _mTabControl) return;
			
			this.RaiseSelected();
		}
		protected void RaiseSelected()
		{
			// Does nothing while a command update runs; during a load only CurrentPage is synced,
			// so rebuilding triggers no page tracking or loading.
			if (Command.InUpdate>0) return;
			if (Custom.GetInLoad(this) > 0)
			{
				this.CurrentPage = this.SelectedPage;
				return;
			}

			SelectPage(false);
			if (this.SelectedPage != null)
			{
				if (this.SelectedPage!=this.CurrentPage)
				{
					this.PreviousPage = this.CurrentPage;
					if (this.CurrentPage!=null )
					{
						// Links the new page back to the one left, except when returning to that
						// page's own previous page, which would make the two pages point at each
						// other.
						if (this.SelectedPage != this.CurrentPage.PreviousWizardPage)
						{
							this.SelectedPage.PreviousWizardPage=this.PreviousPage;
						}
					}
					this.CurrentPage = this.SelectedPage;
				}
				// Compiling and backend loading happen lazily, once per page; the flag is set
				// before LoadFromBackend, so a selection raised during the load does not load
				// again.
				if (!this.SelectedPage.HasCompiledContent)
				{
					this.SelectedPage.CompileContent();
				}
				if (!this.SelectedPage.HasLoadedFromBackend)
				{
					this.SelectedPage.HasLoadedFromBackend = true;
					this.SelectedPage.LoadFromBackend();
					this.SelectedPage.RaiseOnInputChanged(null);
					this.SelectedPage.RaiseOnInputChangedPostOperation(null);
				}
				if (this.SelectedPage.EnableAutoFocus)
				{
					this.SelectedPage.SelectPrimary();
				}
			}
			if (SelectedPageChanged != null) SelectedPageChanged.Invoke(this, new EventArgs());
		}
		public void SetPages(IEnumerable<DialogPageBase> pages)
		{
			// The old selection is restored if it is still in the new list; otherwise
			// SelectPage(true) picks the first page or tab.
			var x = this.SelectedPage;

			try
			{
				Custom.BeginLoad(this);
				_mPages.Clear();
				foreach (var page in pages)
				{
					AddPage1(page);
				}
				Reconfigure();
			}
			finally
			{
				Custom.EndLoad(this);
			}
			if (x != null && _mPages.Contains(x)) SelectedPage = x;
			SelectPage(true);
		}
		public void SelectPage(bool selectOneIfnecc)
		{
			// Picks the first page or tab only when asked and nothing is selected; the selected
			// page then loads from the bag unless a command update is running.
			if (SelectedPage == null && selectOneIfnecc)
			{
				switch (this.SelectorStyle)
				{
					case PageSelectorStyle.Wizard:
						if (_mPages.Count > 0) SelectedPage = _mPages[0];
						break;
					case PageSelectorStyle.LeftTab:
					case PageSelectorStyle.RightTab:
					case PageSelectorStyle.TopTab:
					case PageSelectorStyle.BottomTab:
						if (_mTabControl.Items.Count > 0)
						{
							_mTabControl.SelectedItem =  _mTabControl.Items[0];
						}
						break;
				}
			}
			if (Command.InUpdate == 0 && SelectedPage != null) SelectedPage.InitialLoadFromBagCore();
		}
		public T GetPage<T>() where T : DialogPageBase
		{
			return Pages.OfType<T>().FirstOrDefault();
		}
		public T GetOrCreatePage<T>() where T : DialogPageBase
		{
			var page = _mPages.OfType<T>().FirstOrDefault();
			if (page != null) return page;
			// Needs a public parameterless constructor on T; otherwise GetConstructor returns null
			// and the Invoke call fails.
			page = (T) typeof(T).GetConstructor(Type.EmptyTypes).Invoke(null);
			AddPage(page);
			return page;
		}
		public void AddPage(DialogPageBase page)
		{
			try
			{
				Custom.BeginLoad(this);
				AddPage1(page);
				Reconfigure();
			}
			finally
			{
				Custom.EndLoad(this);
			}
		}
		protected void AddPage1(DialogPageBase page)
		{
			// The owning Pane's bag and owner override this selector's bag because they are
			// assigned afterwards; the page is initialized before either is set.
			var pane = this.FindVisualAncestor<Pane>();
			page.InitializeComponent();
			if (this.PropertyBag != null)
			{
				page.PropertyBag = this.PropertyBag;
			}
			if (pane != null)
			{
				if (pane.PropertyBag != null)
				{
					page.PropertyBag = pane.PropertyBag;
				}
				if (pane.Owner != null)
				{
					page.Owner = pane.Owner;
				}
			}


			_mPages.Add(page);
		}
		private void ClearChildren()
		{
			try
			{
				Custom.BeginLoad(this);
				// Tab contents are detached before the items are cleared, so each page can be
				// re-parented into a new tab or into the wizard body.
				foreach (TabItem ti in _mTabControl.Items)
				{
					ti.Content = null;
				}
				_mTabControl.Items.Clear();
				Children.Clear();
				_mBody.Children.Clear();
			}
			finally
			{
				Custom.EndLoad(this);
			}
		}
		public void ClearPages()
		{
			_mPages.Clear();
			Reconfigure();
		}
		internal void Reconfigure()
		{
			var count = VisiblePages.Count();
			
			this.ClearChildren();
			
			if (count == 0) return;
			switch (this.SelectorStyle)
			{
			default:
				return;

			case PageSelectorStyle.LeftTab:
			case PageSelectorStyle.RightTab:
			case PageSelectorStyle.TopTab:
			case PageSelectorStyle.BottomTab:
				this.ReconfigureAsTab();
				break;

			case PageSelectorStyle.Wizard:
				this.ReconfigureAsWizard();
				break;
			}
			
		}

		protected void ReconfigureAsTab()
		{
			this.Children.Clear();
			
			this.Children.Add(_mTabControl);

			if (_mSelectorStyle == PageSelectorStyle.BottomTab) _mTabControl.TabStripPlacement = Dock.Bottom;
			else if (_mSelectorStyle == PageSelectorStyle.LeftTab) _mTabControl.TabStripPlacement = Dock.Left;
			else if (_mSelectorStyle == PageSelectorStyle.RightTab) _mTabControl.TabStripPlacement = Dock.Right;
			else if (_mSelectorStyle == PageSelectorStyle.TopTab) _mTabControl.TabStripPlacement = Dock.Top;
			foreach (DialogPageBase page in VisiblePages)
			{
				var x = new TabItem();
				x.Header = page.TabTitle;
				x.Content = page;
				x.SetOneWayFromSourceBinding(TabItem.IsEnabledProperty, page, "IsEnabled");
				x.ContextMenu = page.ContextMenu;
				_mTabControl.Items.Add(x);
			}
		}
		protected void ReconfigureAsWizard()
		{
			this.Children.Clear();
			this.Children.Add(_mBody);
			// Wizard style starts at the first page of the full list, even if that page is
			// disabled.
			if (_mPages.Count > 0) this.SelectedPage = _mPages[0];
		}
		public void SelectPrimary()
		{
			if (SelectedPage != null) SelectedPage.SelectPrimary();
		}

		public void SelectPage<T>() where T : DialogPageBase
		{
			var page = GetPage<T>();
			if (page != null) SelectedPage = page;
		}

	}
}
