/*
 * Shows a tree of pane containers that loads lazily. Walk adds the given container as the top
 * item, together with its direct children. Every deeper item holds a placeholder child until it is
 * first expanded, and then real items replace the placeholder.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace BELRIDOR.AppLibrary {
	public	class	WalkPaneTreeDialogPage	:	DialogPage<TreeView> {
		public	WalkPaneTreeDialogPage() {
			InitializeComponent();
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1 ();
			this.MinHeight = 200.0;
			this.MinWidth = 200.0;
		}

		void	Load(IPaneContainer el, TreeViewItem root) {
			TreeViewItem item = new CustomTreeViewItem();
			item.Tag = el;
			root.Items.Add(item);
			item.Header = el.ToString();
			item.Expanded += 	new RoutedEventHandler(	OnItemExpanded	);
			// The untagged placeholder makes the expander arrow appear only for containers that
			// have children.
			if (el.PaneContainers.FirstOrDefault() != null) {
				TreeViewItem dummy = new CustomTreeViewItem();
				item.Items.Add(dummy);
			}
		}
		void	OnItemExpanded(object sender, RoutedEventArgs e) {
			TreeViewItem item = (TreeViewItem) sender;
			TreeViewItem dummy = (TreeViewItem) item.Items[0];
			IPaneContainer arg = (IPaneContainer) item.Tag;
			// Real items carry their container in Tag, so a null Tag marks children that are not
			// loaded yet. Later expansions skip the reload.
			if (dummy.Tag == null) {
				item.Items.Clear();
				foreach (IPaneContainer child in arg.PaneContainers) {
					Load(child, item);
				}
			}
		}
		public void Walk(IPaneContainer el) {
			TreeViewItem top = new CustomTreeViewItem();
			top.Tag = el;
			top.Header = el.ToString();
			Content.Items.Add(top);
			foreach (IPaneContainer a in el.PaneContainers) {
				Load(a, top);
			}
		}
	}
}
