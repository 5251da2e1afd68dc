/*
 * Grid of UIDimension entries read from the embedded Metrics.xml. An editable grid gets a
 * selection column and loads every dimension at construction. GetSelected and SetSelected exchange
 * the selection as internal Names.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BELRIDOR.WebAnalyticsUILibrary
{
	public class UIDimensionExtendedDataGridView : ExtendedDataGridView<UIDimension>
	{
		public UIDimensionExtendedDataGridView(bool readOnly)
		{
			EnableRearrangeCommands = false;
			EnableSyncValueOperations = false;
			// Read-only grids get no selection column and start empty until LoadFromFile is
			// called.
			if (!readOnly)
				Table.AddIsSelectedColumn();
			Table.AddColumn("UIName", "Name", 120);
			Table.AddColumn("Category", "Category", 80);
			Table.AddColumn("Name", "Internal Name", 80);
			ToolBar = new CustomToolBar();
			Command.AddLabel(ToolBar, "Dimensions");
			if (!readOnly)
				LoadFromFile(null);
		}

		public IEnumerable<string> GetSelected()
		{
			foreach (UIDimension x in this.Items)
				if (x.IsSelected)
					yield return x.Name;
		}

		public void SetSelected(IEnumerable<string> selected)
		{
			// Every item is cleared first, so a null or empty list leaves nothing selected.
			this.Items.ToList().ForEach(p => p.IsSelected = false);
			if (selected == null)
				return;
			foreach (var x in selected)
			{
				// Names with no matching item are ignored; a repeated name just selects the same
				// item again.
				var m = this.Items.Where<UIDimension>(p => (p.Name == x)).FirstOrDefault();
				if (m != null)
					m.IsSelected = true;
			}
		}

		public void LoadFromFile(StringList justThese)
		{
			IUrl url = new Url("embedded:BELRIDOR.WebAnalyticsLibrary/ResourcesEmbedded/Metrics.xml");
			var xdoc = FileSystem.Default.ReadDocument(url);
			// The grid is detached while the collection is refilled and reattached at the end.
			Table.ItemsSource = null;
			LocalCollection.Clear();
			foreach (var x in xdoc.Descendants(XName.Get("Dimension")))
			{
				var m = new UIDimension(x);
				// With a null list every Dimension element is kept; otherwise only those whose
				// Name is listed.
				if (justThese != null)
					if (!justThese.Contains(m.Name))
						continue;
				LocalCollection.Add(m);
			}
			Table.ItemsSource = LocalCollection;
		}
	}
}
