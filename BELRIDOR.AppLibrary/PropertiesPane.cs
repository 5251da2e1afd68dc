/*
 * Implements a docked properties pane that follows the most recent properties source and rebuilds
 * its tab pages when that source changes. CheckRefreshStatus compares the Current* values recorded
 * at the last load with the live source, the operate-on mode and the selection change count, and
 * calls LoadSource when any of them differ. LoadSource asks the source to add pages through
 * AddPage or PrependPage, which reuse one cached instance per page type. It resets the page
 * selector only when the resulting list differs, then records the state for the next check. Pages
 * share the pane's PropertyBag and OperationManager unless a page supplies its own
 * PropertiesPanePropertyBag.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Resources;
using System.Collections.Generic;
using System.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class PropertiesPane : Pane
	{
		public List<DialogPageBase> PropertyPages { get; set; }
		public IPropertiesPaneSource LastSource { get; set; }
		/// <summary>
		/// Holds one page instance per page type for the pane's lifetime, so pages are reused
		/// across selections rather than recreated.
		/// </summary>
		protected Dictionary<Type, DialogPageBase> CachedDialogPages;
		public bool ShowPropertyPageNote { get; set; }
		public string SelectionHeader { get; set; }
		
		public PropertiesPane()
		{
			Name = PaneNames.PropertiesPaneName;

			DesiredDock = PaneDockStyle.Right;
			DesiredDockSize = 350;

			Title = "Properties";
			ContextHelpId = "Properties_Window";

			EnableAutoFocus = false;
			EnableHeaderWhenTab = true;
			EnableToolBar = true;
			EnablePageSelector = true;
			
			CachedDialogPages = new Dictionary<Type, DialogPageBase>();
			PropertyPages = new List<DialogPageBase>();
			LastPropertyPages = new List<DialogPageBase>();

			CurrentOperateOn = OperateOn.Nothing;
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void InitializePageSelector(PageSelector selector)
		{
			selector.SelectorStyle = PageSelectorStyle.TopTab;
		}

		protected override void InitializeToolBar(CustomToolBar item)
		{
			Command.AddLabel(item, "");
		}

		public T PrependPage<T>() where T : DialogPageBase, new()
		{
			// Unlike AddPage, this does not check whether the page is already listed, so a page
			// added earlier in the same load would appear twice.
			T p = GetCachedPage<T>();
			PropertyPages.Insert(0, p);
			return p;
		}

		public T AddPage<T>() where T : DialogPageBase, new()
		{
			T p = GetCachedPage<T>();

			// The cached instance is shared, so a second AddPage for the same type returns the
			// existing entry without adding it again.
			if (PropertyPages.Contains(p)) return p;
			PropertyPages.Add(p);
			return p;
		}

		protected List<DialogPageBase> LastPropertyPages { get; set; }

		protected IEnumerable<DialogPageBase> VisiblePages
		{
			get
			{
				return PropertyPages.Where(p => p.IsEnabled);
			}
		}

		protected long VisiblePagesChecksum
		{
			get
			{
				// Sums the hash codes of the enabled pages' ToString values. Disabling one page
				// changes the total even when the list of instances stays the same.
				return VisiblePages.Sum(p => (long)p.ToString().GetHashCode());
			}
		}

		public IPropertiesPaneSource CurrentSource { get; set; }
		public object CurrentSourceSelection { get; set; }
		public int CurrentSelectionChangeCount { get; set; }
		public int CurrentBackendChangeCount { get; set; }
		public OperateOn CurrentOperateOn { get; set; }
		public object CurrentOperateOnElement { get; set; }
		public long CurrentVisiblePropertyChecksum { get; set; }

		public static ResourceDictionary PrimaryResourceDictionary { get; set; }
		public static FlowDocument PrimaryFlowDocument { get; set; }

		public T GetCachedPage<T>() where T : DialogPageBase, new()
		{
			DialogPageBase page = null;
			// A cached page is given the pane's current PropertyBag and OperationManager on every
			// fetch, because both may have changed since the page was cached; EnableOperations is
			// set only when the page is created.
			if (CachedDialogPages.TryGetValue(typeof(T), out page))
			{
				page.PropertyBag = PropertyBag;
				page.OperationManager = OperationManager;
				return (T)page;
			}

			page = new T();
			page.PropertyBag = PropertyBag;
			page.OperationManager = OperationManager;
			page.EnableOperations = true;
			CachedDialogPages[typeof(T)] = page;
			return (T)page;
		}

		protected override void CheckRefreshStatus()
		{
			// No refresh happens while any modal dialog is open.
			if (UserMessenger.CurrentModalOpenCount > 0) return;

			// Both flags are computed before CurrentSource is overwritten below, since they must
			// compare against the previous values.
			bool SourcePaneChangeFlag = (PaneDock.LastPropertiesSourcePane != CurrentSource);
			bool OperateOnFlag = (CustomApplication.OperateOn != CurrentOperateOn);

			LastSource = CurrentSource;
			CurrentSource = PaneDock.LastPropertiesSourcePane;
			if (CurrentSource != null)
			{
				// A hidden source, or a framework element with no parent, is treated as no source
				// at all.
				if (!CurrentSource.IsVisible) CurrentSource = null;
			}
			if (CurrentSource is FrameworkElement)
			{
				if ((CurrentSource as FrameworkElement).Parent == null) CurrentSource = null;
			}

			if (CurrentSource == null)
			{
				ShowNote = true;
				NoteText = "No current selection".Paren();
				return;
			}

			if (SourcePaneChangeFlag)
			{
				LoadSource();
				return;
			}
			if (OperateOnFlag)
			{
				LoadSource();
				return;
			}

			// The source's change counter is compared instead of the selection object, so a
			// changed selection reloads even if it is the same object.
			if (CurrentSource.SelectionForPropertiesChangeCount != CurrentSelectionChangeCount)
			{
				LoadSource();
				return;
			}


			// No change in selection

			if (CurrentSource.SelectionForProperties == null)
			{
				ShowNote = true;
				NoteText = "No current selection".Paren();
				return;
			}
		}

		private void LoadSource()
		{
			// Starts from a null bag. Any bag set while the source loads its pages is the one
			// handed to the pages and whose backend count is recorded below.
			PropertyBag = null;
			ShowPropertyPageNote = false;
			// The previous list is kept for HasNewPages and as a fallback when the same source
			// adds no pages.
			LastPropertyPages = PropertyPages;
			PropertyPages = new List<DialogPageBase>();
			SelectionHeader = null;
			HeaderCaption = HeaderTitle;

			Owner = ((FrameworkElement)CurrentSource).FindVisualAncestorOrSelf<Pane>();

			// The toolbar is cleared only when the source, the mode or the operate-on element
			// changed, so reloads for a new selection in the same context keep their toolbar
			// items.
			if (CurrentSource != LastSource || CurrentOperateOn != CustomApplication.OperateOn || CurrentOperateOnElement != CustomApplication.OperateOnElement)
			{
				ToolBar.Items.Clear();
			}

			// Every cached page is marked for refresh and loses its own bag, not only the pages
			// about to be shown, so a page that comes back later reloads fresh data.
			foreach (DialogPageBase page in CachedDialogPages.Values)
			{
				page.Owner = Owner;
				page.NeedsRefresh = true;
				page.PropertiesPanePropertyBag = null;
			}
			if (CustomApplication.OperateOn == OperateOn.Document)
			{
				CurrentSource.LoadDocumentPropertyPages(this);
			}
			else
			{
				CurrentSource.LoadSelectionPropertyPages(this);
			}
			if (ToolBar.Items.Count == 0)
			{
				ToolBar.Visibility = Visibility.Collapsed;
			}
			else
			{
				ToolBar.Visibility = Visibility.Visible;
			}

			// For an unchanged source that contributed no pages, the earlier pages stay in place
			// rather than leaving the pane empty.
			if (CurrentSource == LastSource)
			{
				if (PropertyPages.Count == 0)
				{
					PropertyPages = LastPropertyPages;
				}
			}
	
			// The selector is reset only when the page list really changed. The InUpdate counter
			// is raised around SetPages and lowered in finally, so an exception cannot leave it
			// raised.
			if (HasNewPages())
			{
				try
				{
					Command.InUpdate++;
					PageSelector.SetPages(PropertyPages);
				}
				finally
				{
					Command.InUpdate--;
				}
			}
			foreach (DialogPageBase page in PropertyPages)
			{
				page.Owner = Owner;
				// A page-specific bag set during loading takes precedence over the pane's shared
				// bag.
				if (page.PropertiesPanePropertyBag == null)
				{
					page.PropertyBag = PropertyBag;
				}
				else
				{
					page.PropertyBag = page.PropertiesPanePropertyBag;
				}
			}

			// Records the state that the next CheckRefreshStatus compares against.
			CurrentOperateOnElement = CustomApplication.OperateOnElement;
			CurrentSourceSelection = CurrentSource.SelectionForProperties;
			CurrentSelectionChangeCount = CurrentSource.SelectionForPropertiesChangeCount;
			CurrentVisiblePropertyChecksum = VisiblePagesChecksum;
			if (PropertyBag != null)
			{
				CurrentBackendChangeCount = PropertyBag.BackendChangeCount;
			}

			if (PageSelector.VisiblePages.FirstOrDefault() == null)
			{
				ShowNote = true;
				if (CustomApplication.OperateOn == OperateOn.Document)
				{
					NoteText = "Document has no properties".Paren();
				}
				else
				{
					NoteText = "Selection has no properties".Paren();
				}
			}
			else
			{
				ShowNote = ShowPropertyPageNote;
				DialogPageBase Page = PageSelector.SelectedPage;
				if (Page != null)
				{
					// The selected page loads from its bag only when the note is not shown in its
					// place.
					if (!ShowNote) Page.InitialLoadFromBagCore();
				}
			}

			if (SelectionHeader != null)
			{
				HeaderCaption = "{0} {1}".Fmt(Title, SelectionHeader.Paren());
			}
			else
			{
				HeaderCaption = Title;
			}

			CurrentOperateOn = CustomApplication.OperateOn;
			Command.ForceUpdate();
		}

		/// <summary>
		/// Reports a change when the count differs, when the enabled-page checksum differs from the
		/// one recorded at the previous load, or when any position holds a different instance. For
		/// example, the same two pages with one newly disabled keep the same count and references,
		/// but the checksum differs.
		/// </summary>
		private bool HasNewPages()
		{
			if (PropertyPages.Count != LastPropertyPages.Count) return true;
			if (VisiblePagesChecksum != CurrentVisiblePropertyChecksum) return true;

			for (int i = 0; i < PropertyPages.Count; i++)
			{
				object Element1 = PropertyPages[i];
				object Element2 = LastPropertyPages[i];
				if (Element1 != Element2) return true;
			}

			return false;
		}

		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
	}
}
