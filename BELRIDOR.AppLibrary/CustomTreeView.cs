/*
 * Extends the WPF tree view with tag lookup, cut and copy marks, and drag-and-drop tracking over
 * CustomTreeViewItem children. Each mark is a flag on the items themselves (IsCut, IsCopied,
 * IsDragSource, IsDragTarget), and the setters clear it on the previous holders before setting it
 * on the new ones. A drag begins when the mouse moves more than 5 units from a left-button press,
 * and its data comes from a prepare event. Hovering an item during a drag makes it the target, and
 * a target with children expands after one second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class CustomTreeView : TreeView
	{
		/// <summary>
		/// The marked items are kept in lists so their flags can be cleared when the mark moves on.
		/// </summary>
		List<CustomTreeViewItem> _mCutNodes = new List<CustomTreeViewItem>();
		List<CustomTreeViewItem> _mCopiedNodes = new List<CustomTreeViewItem>();

		public CustomTreeView()
		{
		}

		public CustomTreeViewItem FindItemWithTag(object tag)
		{
			foreach (var sub in AllItems)
			{
				var item = sub as CustomTreeViewItem;
				// The comparison is by reference, so a boxed value equal to an item's Tag is not
				// found; the first match in AllItems order is returned.
				if (tag == item.Tag)
				{
					return item;
				}
			}
			return null;
		}

		public T FindItemWithTag<T>(object tag)
			where T : CustomTreeViewItem
		{
			foreach (var sub in AllItems)
			{
				if (tag == sub.Tag)
				{
					return (T)sub;
				}
			}
			return null;
		}
		
		#region copying & moving
		
		public void MarkCopied()
		{
			CopiedNode = SelectedItem as CustomTreeViewItem;
			CutNode = null;
		}
		public void MarkCut()
		{
			CopiedNode = null;
			CutNode = SelectedItem as CustomTreeViewItem;
		}

		public void MarkDragSource()
		{
			DragSource = SelectedItem as CustomTreeViewItem;
		}

		#endregion copying & moving

		#region dragging & dropping items
		/// <summary>
		/// When null, a drag allows both Copy and Move.
		/// </summary>
		public Nullable<DragDropEffects> AllowedDraggedEffects;

		/// <summary>
		/// Moves the IsDragSource flag from the old item to the new one; null only clears it.
		/// </summary>
		public CustomTreeViewItem DragSource
		{
			set
			{
				if (_mDragSource != null)
				{
					_mDragSource.IsDragSource = false;
				}
				_mDragSource = value;
				if (_mDragSource != null)
				{
					_mDragSource.IsDragSource = true;
				}
			}
			get
			{
				return _mDragSource;
			}
		}
		CustomTreeViewItem _mDragSource;

		public bool EnableDragSource
		{
			get;
			set;
		}

		public bool IsDragging
		{
			get;
			protected set;
		}

		public bool IsMouseDown
		{
			get;
			protected set;
		}

		Point MouseDownPosition
		{
			get;
			set;
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			base.OnGiveFeedback(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// A drag needs a selection and a left button held since a press inside the tree, and
			// it never starts while the pointer is over a Thumb.
			if (EnableDragSource && SelectedItem != null && !(e.OriginalSource is System.Windows.Controls.Primitives.Thumb))
			{
				if (!IsDragging && e.LeftButton == MouseButtonState.Pressed && IsMouseDown)
				{ 
					Point pos = e.GetPosition(this);
					var dist = pos.GetDistance(MouseDownPosition);

					// The pointer must move more than 5 device-independent units from the press
					// position before a drag begins.
					if (dist > 5)
					{
						IsDragging = true;
						CopiedNode = CutNode = null;

						var allowedDropEffects = DragDropEffects.Copy | DragDropEffects.Move;
						if (AllowedDraggedEffects.HasValue)
						{
							allowedDropEffects = AllowedDraggedEffects.Value;
						}

						DragSource = SelectedCustomItem;

						// Prepare-event handlers supply the drag data, and without data no drag
						// runs. DoDragDrop blocks until the drop ends, and its exceptions are
						// caught, so DragSource stays set throughout and the two flags below are
						// still reset afterwards.
						var prepargs = Events.RaisePrepareEvent(this);
						if (prepargs.Data != null)
						{
							try
							{
								DragDrop.DoDragDrop(this, prepargs.Data, allowedDropEffects);
							}
							catch (Exception)
							{
							}
						}

						DragSource = null;
						IsDragging = false;
					}
				}
			}
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);

			IsMouseDown = e.LeftButton == MouseButtonState.Pressed;
			if (IsMouseDown)
			{
				MouseDownPosition = e.GetPosition(this);
			}
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseUp(e);
			IsMouseDown = false;
		}

		public CustomTreeViewItem DragTarget
		{
			set
			{
				// Repeated drag-over events on the same item return here, so the expand timer
				// starts only once for each entry into an item.
				if (_mDragTarget == value)
				{
					return;
				}

				if (_mDragTarget != null)
				{
					_mDragTarget.IsDragTarget = false;
				}
				_mDragTarget = value;
				if (_mDragTarget != null)
				{
					_mDragTarget.IsDragTarget = true;
					if (_mDragTarget.HasItems)
					{
						StartExpandTimer(_mDragTarget);
					}
				}
			}
			get
			{
				return _mDragTarget;
			}
		}
		CustomTreeViewItem _mDragTarget;

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);

			DragTarget = null;

			e.Handled = true;
		}

		protected override void OnPreviewDragEnter(DragEventArgs e)
		{
			base.OnPreviewDragEnter(e);
		}
		protected override void OnPreviewDragLeave(DragEventArgs e)
		{
			base.OnPreviewDragLeave(e);
		}
		protected override void OnPreviewDragOver(DragEventArgs e)
		{
			base.OnPreviewDragOver(e);

			if (e.Source is CustomTreeViewItem sitem)
			{
				DragTarget = sitem;
				e.Handled = true;
			}
		}
		protected override void OnPreviewDrop(DragEventArgs e)
		{
			base.OnPreviewDrop(e);

			DragTarget = null;
		}

		protected void StartExpandTimer(CustomTreeViewItem item)
		{
			DispatcherTimer timer = new DispatcherTimer();
			// A one-shot timer: it stops on its first tick after 1000 ms and expands the item only
			// if it is still the drag target, so passing quickly over a node leaves it closed.
			timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
			timer.Tick += 
				(sender, args) =>
				{
					timer.Stop();
					if (item == DragTarget)
					{
						item.IsExpanded = true;
					}
				};
			timer.Start();
		}

		#endregion
		
		#region view model adaptions
		public IEnumerable<CustomTreeViewItem> AllItems
		{
			get
			{
				foreach (var item in CustomItems)
				{
					foreach (var sub in item.AllItems)
					{
						yield return sub;
					}
				}
			}
		}

		/// <summary>
		/// A single-item view over CopiedNodes; setting it replaces the whole list, and setting
		/// null clears it.
		/// </summary>
		public CustomTreeViewItem CopiedNode
		{
			set
			{
				if (value == null)
				{
					CopiedNodes = null;
				}
				else
				{
					CopiedNodes = new List<CustomTreeViewItem>() { value };
				}
			}
			get
			{
				return CopiedNodes.FirstOrDefault();
			}
		}
		public IEnumerable<CustomTreeViewItem> CopiedNodes
		{
			// Old flags are cleared before the new items are added, so an item that is in both the
			// old and new sets ends up marked.
			set
			{
				foreach (var x in _mCopiedNodes)
				{
					x.IsCopied = false;
				}
				_mCopiedNodes.Clear();
				if (value != null)
				{
					_mCopiedNodes.AddRange(value);
				}
				foreach (var x in _mCopiedNodes)
				{
					x.IsCopied = true;
				}
			}
			get
			{
				return _mCopiedNodes;
			}
		}

		public IEnumerable<CustomTreeViewItem> CustomItems
		{
			get
			{
				// The foreach casts each entry, so enumeration throws if Items holds anything
				// other than a CustomTreeViewItem.
				foreach (CustomTreeViewItem item in Items)
				{
					yield return item;
				}
			}
		}

		public CustomTreeViewItem CutNode
		{
			set
			{
				if (value == null)
				{
					CutNodes = null;
				}
				else
				{
					CutNodes = new List<CustomTreeViewItem>() { value };
				}
			}
			get
			{
				return CutNodes.FirstOrDefault();
			}
		}
		public IEnumerable<CustomTreeViewItem> CutNodes
		{
			set
			{
				foreach (var x in _mCutNodes)
				{
					x.IsCut = false;
				}
				_mCutNodes.Clear();
				if (value != null)
				{
					_mCutNodes.AddRange(value);
				}
				foreach (var x in _mCutNodes)
				{
					x.IsCut = true;
				}
			}
			get
			{
				return _mCutNodes;
			}
		}

		public CustomTreeViewItem SelectedCustomItem
		{
			get { return (CustomTreeViewItem)SelectedItem; }
		}

		protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<Object> e)
		{
			base.OnSelectedItemChanged(e);
		}
		#endregion
	}
}
