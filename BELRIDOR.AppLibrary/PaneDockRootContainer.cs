/*
 * Hosts one root pane container for a pane dock, filling the panel with it. The constructor builds
 * an Mdi-style root that cannot be closed, and the Root setter swaps roots by detaching the old
 * one from this selector and the children before attaching the new one.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The Root of the Pane Dock Container
	/// </summary>
	public class PaneDockRootContainer : DockPanel
	{
		private PaneDock _mPaneDock;
		private PaneContainer _mRoot;


		public IPaneContainer Root
		{
			get
			{
				return _mRoot;
			}
			set
			{
				if (_mRoot == value)
					return;

				if (_mRoot != null)
				{
					// remove old root
					IPaneContainer oldRoot = _mRoot;
					oldRoot.ParentContainer = null;
					oldRoot.Selector = null;
					this.Children.Remove(_mRoot);
				}

				// Any non-null root must be a PaneContainer because of this cast; null leaves the
				// panel empty.
				_mRoot = (PaneContainer)value;
				if (value != null)
				{
					value.ParentContainer = null;
					value.Selector = this;
					value.EnableClose = false;
					this.Children.Add((UIElement)value);
				}
			}
		}

		static PaneDockRootContainer()
		{
		}

		public PaneDockRootContainer(PaneDock dock)
		{
			_mPaneDock = dock;
			this.LastChildFill = true;

			_mRoot = new PaneContainer();
			++_mRoot.WithinReconfigure;
			_mRoot.PaneDock = _mPaneDock;
			_mRoot.ContainerStyle = PaneContainerStyle.Mdi;
			_mRoot.EnableClose = false;
			_mRoot.Selector = this;
			--_mRoot.WithinReconfigure;

			this.Children.Add(_mRoot);
		}
	}
}
