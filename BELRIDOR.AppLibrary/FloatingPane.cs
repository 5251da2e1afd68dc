/*
 * Hosts one pane container in a resizable tool window that stays out of the taskbar and has no
 * menu, status bar or bottom dock. The constructor stores the container and makes this window its
 * Selector. EndInitializeComponent1 then shows the container as content, derives a settings path
 * from it and takes the title and icon from its pane. Open loads settings before showing the
 * window, ReplacePane swaps in another container, and FromElement and ToElement save and restore
 * position, size and the container as XML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
	public class FloatingPane : CustomWindow
	{
		private PaneContainer _mContainer = null;

		public IEnumerable<IPaneContainer> AllPaneContainers
		{
			get
			{
				if (_mContainer != null) { yield return _mContainer; }
				if (_mContainer != null)
				{
					foreach(IPaneContainer c in _mContainer.AllPaneContainers) { yield return c; }
				}
			}
		}

		public IEnumerable<Pane> Subpanes
		{
			get 
			{
				if (_mContainer != null)
				{
					foreach(Pane i in _mContainer.Subpanes) { yield return i; }
				}
			}
		}

		public FloatingPane(IPaneContainer pc)
		{
			// The cast means any IPaneContainer that is not a PaneContainer fails here with
			// InvalidCastException.
			_mContainer = (PaneContainer)pc; 
			pc.Selector = this;
			EnableBottomDock = false;
			EnableStatusBar = false;
			EnableMenu = false;
			WindowStyle = WindowStyle.ToolWindow;
			ShowInTaskbar = false;
			ResizeMode = ResizeMode.CanResize;
			WindowStartupLocation = WindowStartupLocation.Manual;
			SizeToContent = SizeToContent.Manual;
			this.Width = 300;
			this.Height = 300;
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		protected override void EndInitializeComponent1()
		{
			base.EndInitializeComponent1();
			ContentPanel = _mContainer;
			OnContainerChanged();
		}

		protected void OnContainerChanged()
		{
			// The settings path comes from the container's string form and is recomputed each time
			// FromElement loads container state.
			this.RegistryRoot = "Floating/" + _mContainer.ToString().ToIdentifier();
			Reconfigure();
		}

		private void Reconfigure()
		{
			// With no pane, the window falls back to the program title and the main window's icon.
			// With a pane, its header is collapsed because the window's title bar already shows
			// that title.
			if (_mContainer.Pane != null)
			{
				this.Title = _mContainer.Pane.Title;
				if (_mContainer.Pane.IconSource != null)
				{
					this.Icon = _mContainer.Pane.IconSource;
				}
				else
				{
					this.Icon = Application.Current.MainWindow.Icon;
				}
			}
			else
			{
				this.Title = GlobalVariables.ProgramTitle;
				this.Icon = Application.Current.MainWindow.Icon;
			}
			if (_mContainer != null && _mContainer.Pane != null)
			{
				_mContainer.Pane.HeaderVisibility = Visibility.Collapsed;
			}
		}

		public override bool EnableDragDocking {
			get{ return this.RootPaneContainer.IsDockable; }
			set { this.RootPaneContainer.IsDockable = value; }
		}

		/// <summary>
		/// This does not call OnContainerChanged, so RegistryRoot keeps the path derived from the
		/// previous container.
		/// </summary>
		public void ReplacePane(PaneContainer newpc)
		{
			_mContainer.Selector = null;
			_mContainer = newpc;
			_mContainer.Selector = this;
			ContentPanel = _mContainer;
			if (_mContainer != null && _mContainer.Pane != null)
			{
				_mContainer.Pane.HeaderVisibility = Visibility.Collapsed;
			}
			Reconfigure();
		}
			
		protected override void LoadSettings1()
		{
			base.LoadSettings1();
		}

		public void Open()
		{
			LoadSettings();
			Reconfigure();
			this.Visibility = Visibility.Visible;
		}

		protected override void SaveSettings1()
		{
			base.SaveSettings1();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
		}

		protected override void OnConfigureContextMenu()
		{
			PaneContainer pc = RootPaneContainer;
			// If something had focus but has no PaneContainer ancestor, pc becomes null and the
			// content's own menu is used, even though a root container exists.
			if (LastFocus != null)
			{
				pc = LastFocus.FindVisualAncestor<PaneContainer>();
			}
			if (pc != null)
			{
				ContextMenu = new CustomContextMenu();
				new PaneToggleDockableCommand().AddTo(ContextMenu, pc);
				pc.BuildContextMenu(ContextMenu);
			}
			else
			{
				ContextMenu = ContentPanel.ContextMenu;
			}
		}

		public void FromElement(XElement root)
		{
			WindowStartupLocation = WindowStartupLocation.Manual;
			SizeToContent = SizeToContent.Manual;
			Top = root.GetDouble("Top", Top);
			Left = root.GetDouble("Left", Left);
			Width = root.GetDouble("Width", Width);
			Height = root.GetDouble("Height", Height);
			// Single throws unless there is exactly one PaneContainer child. Each position and
			// size attribute receives the current value as its fallback.
			XElement pc = root.Elements("PaneContainer").Single();
			_mContainer.FromElement(pc);
			OnContainerChanged();
		}

		public XElement ToElement()
		{
			XElement fp = new XElement("FloatingPane");
			fp.SetAttributeValue("Top", Top);
			fp.SetAttributeValue("Left", Left);
			fp.SetAttributeValue("Width", Width);
			fp.SetAttributeValue("Height", Height);
			fp.Add(_mContainer.ToElement());
			return fp;
		}

		
	}
}
