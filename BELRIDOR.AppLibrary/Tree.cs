/*
 * Keeps three structures in step for each tree node: an XElement, the Items list of child nodes,
 * and the WPF TreeEditorTreeViewItem container. Items_CollectionChanged sets parent links and adds
 * or removes view containers whenever the list changes, while Insert, InsertItem and Remove change
 * the XML first and then the list. Sibling navigation comes from ParentItem.Items, so an item with
 * no parent has ItemIndex -1 and no siblings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using D = System.Diagnostics;
using H = System.Windows.Controls.HeaderedContentControl;
using M = System.Windows.Media;
using T = System.Threading;
using Window = System.Windows.Window;
using X = System.Xml.Linq;

namespace BELRIDOR.AppLibrary
{
	public class TreeEditorItem : FrameworkPropertyHolder, IXElementHolder
	{
		public TreeEditorTreeViewItem TreeItem { get; set; }
		public TreeEditorTreeView TreeView { get; set; }
		public TreeEditorItemList Items { get; set; }
		public TreeEditorItem ParentItem { get; set; }
		
		public X.XElement Element { get; set; }
		
		public object Data { get; set; }
		public int Order { get; set; }
		public string Link { get; set; }
		
		/// <summary>
		/// Visits this item first, then its subitems in depth-first order. For example, A with
		/// children B (which has child C) and D yields A, B, C, D; AllSubitems yields the same
		/// without A.
		/// </summary>
		public IEnumerable<TreeEditorItem> AllItems
		{
			get
			{
				yield return this;
				foreach (TreeEditorItem item in AllSubitems)
					yield return item;
			}
		}
		
		public IEnumerable<TreeEditorItem> AllSubitems
		{
			get
			{
				foreach (TreeEditorItem item in this.Items)
				{
					yield return item;
					
					foreach (TreeEditorItem sub in item.AllSubitems)
						yield return sub;
				}
			}
		}
		
		/// <summary>
		/// With no TreeItem, the getter returns false, and the setter does nothing and raises no
		/// change event; IsSelected works the same way.
		/// </summary>
		public bool IsExpanded
		{
			get { return TreeItem == null ? false : TreeItem.IsExpanded; }
			set { if (TreeItem == null) return; TreeItem.IsExpanded = value; RaisePropertyChangedEvent("IsExpanded"); }
		}
		
		public bool IsSelected
		{
			get { return TreeItem == null ? false : TreeItem.IsSelected; }
			set { if (TreeItem == null) return; TreeItem.IsSelected = value; RaisePropertyChangedEvent("IsSelected"); }
		}
		
		public int ItemIndex
		{
			get { return ParentItems == null ? -1 : ParentItems.IndexOf(this); }
		}
		
		/// <summary>
		/// Returns null for an item with no parent or for the last item in its parent's list.
		/// </summary>
		public TreeEditorItem NextItem
		{
			get
			{
				int ix = ItemIndex;
				if (ix == -1)
					return null;
				
				TreeEditorItemList list = ParentItems;
				if (ix == list.Count - 1)
					return null;
				
				return list[ix + 1];
			}
		}
		
		public TreeEditorItemList ParentItems
		{
			get
			{
				return ParentItem == null ? null : ParentItem.Items;
			}
		}
		
		public TreeEditorItem PreviousItem
		{
			get
			{
				int ix = ItemIndex;
				if (ix == -1)
					return null;
				
				if (ix == 0)
					return null;
				
				TreeEditorItemList list = ParentItems;
				return list[ix - 1];
			}
		}
		
		public bool HasItems
		{
			get
			{
				return Items.Count > 0;
			}
		}
		
		public object Header
		{
			get { return GetValue(H.HeaderProperty); }
			set { SetValue(H.HeaderProperty, value); RaisePropertyChangedEvent("Header"); }
		}
		
		/// <summary>
		/// A node with children reads IconSourceProperty and a leaf reads AtomicIconSourceProperty,
		/// but the setter writes only IconSourceProperty.
		/// </summary>
		public M.ImageSource ImageSource
		{
			get
			{
				if (HasItems)
					return (M.ImageSource)GetValue(Custom.IconSourceProperty);
				else
					return (M.ImageSource)GetValue(Custom.AtomicIconSourceProperty);
			}
			set { SetValue(Custom.IconSourceProperty, value); RaisePropertyChangedEvent("ImageSource"); }
		}
		
		/// <summary>
		/// Stores its value in the same HeaderProperty as Header but raises the change under a
		/// different name.
		/// </summary>
		public object ImageText
		{
			get { return GetValue(H.HeaderProperty); }
			set { SetValue(H.HeaderProperty, value); RaisePropertyChangedEvent("ImageText"); }
		}
		
		public bool IsRoot
		{
			get { return (bool)GetValue(Custom.IsRootProperty); }
			set { SetValue(Custom.IsRootProperty, value); RaisePropertyChangedEvent("IsRoot"); }
		}
		
		public TreeEditorItem(X.XElement el)
		{
			Element = el;
			Items = new TreeEditorItemList();
			Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
		}
		
		/// <summary>
		/// A removed item is detached only if its ParentItem is still this item. For an added item,
		/// ParentItem is set before ItemIndex is read, so the index is correct. The container goes
		/// under this item's TreeItem or, failing that, the TreeView, and is appended when the
		/// index is past the end.
		/// </summary>
		void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (TreeEditorItem item in e.OldItems)
					if (item.ParentItem == this)
					{
						item.ParentItem = null;
						
						if (item.TreeItem != null)
							item.TreeItem.Remove();
					}
	
			if (e.NewItems != null)
				foreach (TreeEditorItem item in e.NewItems)
				{
					item.ParentItem = this;
					
					TreeEditorTreeViewItem tvi = item.TreeItem;
					
					if (tvi == null)
						tvi = new TreeEditorTreeViewItem(item);
				
					if (TreeItem != null)
					{	
						if (item.ItemIndex >= TreeItem.Items.Count)
							TreeItem.Items.Add(tvi);
						else
							TreeItem.Items.Insert(item.ItemIndex, tvi);
						
					}
					else if (TreeView != null)
					{	
						if (item.ItemIndex >= TreeView.Items.Count)
							TreeView.Items.Add(tvi);
						else
							TreeView.Items.Insert(item.ItemIndex, tvi);
				
					}				
				}
		}
		
		/// <summary>
		/// Changes the XML first and then the lists. After and Before need a parent: if this item
		/// is at index 2, After inserts at 3, and Before inserts at 2, moving this item to 3.
		/// AfterHead adds the child as the first child; BeforeTail adds it as the last.
		/// </summary>
		public void Insert(InsertTarget where, TreeEditorItem child)
		{
			Element.Insert(where, child.Element);
			
			switch (where)
			{
				case InsertTarget.After:
					ParentItems.Insert(ItemIndex + 1, child);
					break;
				case InsertTarget.Before:
					ParentItems.Insert(ItemIndex, child);
					break;
				case InsertTarget.AfterHead:
					Items.Insert(0, child);
					break;
				case InsertTarget.BeforeTail:
					Items.Add(child);
					break;
			}
		}
		
		/// <summary>
		/// The same index is used for the XML child and for the list, so both orders stay aligned.
		/// </summary>
		public void InsertItem(int index, TreeEditorItem item)
		{
			Element.InsertAt(index, item.Element);
			Items.Insert(index, item);
		}
		
		/// <summary>
		/// Walks up the ParentItem chain starting from this item, so it returns true when item is
		/// this item itself or one of its ancestors.
		/// </summary>
		public bool IsWithinItem(TreeEditorItem item)
		{
			for (TreeEditorItem i = this; i != null; i = i.ParentItem)
				if (i == item)
					return true;
					
			return false;
		}

		/// <summary>
		/// Requires a parent. Removing from the list runs the handler that clears ParentItem and
		/// removes the view container; after that, the XML element is removed.
		/// </summary>
		public void Remove()
		{
			ParentItems.Remove(this);
			
			Element.Remove();
		}

		public override string ToString()
		{
			string str = base.ToString();
			if (TreeItem != null)
				str += " " + TreeItem.Header;
			return str;
		}
	}
}
