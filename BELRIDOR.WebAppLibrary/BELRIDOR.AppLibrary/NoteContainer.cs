/*
 * Stacks two stretched DockPanels in one cell of a Grid with no row or column definitions. Bottom
 * holds a single content element, and Top, added second so it draws above Bottom, holds a PaneNote
 * and starts collapsed. Container and PaneNote each replace the only child of their panel, and
 * NoteText reads and writes the note's text block. ShowNote switches Top between Visible and
 * Collapsed, and ShowException makes Top visible before handing the caption and exception to the
 * note.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// A conatiner control that has a Top panel for information, and a Bottom 
	/// panel for the main container.
	/// </summary>
	public class NoteContainer : Grid
	{
		//------------------------------------------------------
		private DockPanel _mBottom;
		public DockPanel Bottom
		{
			get { return _mBottom; }
			private set { _mBottom = value; }
		}

		private DockPanel _mTop;
		public DockPanel Top
		{
			get { return _mTop; }
			private set { _mTop = value; }
		}

		//------------------------------------------------------
		public UIElement Container
		{
			get
			{
				// Returns null when the panel is empty, otherwise its first child; the setter
				// keeps the panel to exactly one child.
				if (Bottom.Children.Count == 0) return null; else return Bottom.Children[0];
			}

			set
			{
				Bottom.Children.Clear();
				Bottom.Children.Add(value);
			}
		}

		//------------------------------------------------------
		public string NoteText
		{
			// Needs a PaneNote in Top, because the getter returns null once Top has no children.
			get { return PaneNote.TextBlock.Text; }
			set { PaneNote.TextBlock.Text = value; }
		}

		//------------------------------------------------------
		public PaneNote PaneNote
		{
			get
			{
				if (Top.Children.Count == 0) return null;
				// The cast throws if something other than a PaneNote was put first into the public
				// Top panel.
				return (PaneNote)Top.Children[0];
			}

			set
			{
				// This sets only the note's own visibility; the note stays hidden until ShowNote
				// makes Top visible.
				value.Visibility = Visibility.Visible;
				Top.Children.Clear();
				Top.Children.Add(value);
			}
		}

		//------------------------------------------------------
		public NoteContainer()
		{
			Bottom = new DockPanel();
			Bottom.VerticalAlignment = VerticalAlignment.Stretch;
			Bottom.HorizontalAlignment = HorizontalAlignment.Stretch;
			base.Children.Add(Bottom);

			Top = new DockPanel();
			Top.VerticalAlignment = VerticalAlignment.Stretch;
			Top.HorizontalAlignment = HorizontalAlignment.Stretch;
			// Top starts collapsed, so the note is hidden until ShowNote or ShowException shows
			// it.
			Top.Visibility = Visibility.Collapsed;
			base.Children.Add(Top);

			// This must come after Top is created, because the PaneNote setter clears Top and then
			// adds to it.
			PaneNote = new PaneNote();
		}

		//------------------------------------------------------
		public bool ShowNote
		{
			get
			{
				return Top.Visibility == Visibility.Visible;
			}

			set
			{
				if (value)
				{
					Top.Visibility = Visibility.Visible;
				}
				else
					Top.Visibility = Visibility.Collapsed;
			}
		}

		//------------------------------------------------------
		public void ShowException(string caption, Exception ex)
		{
			ShowNote = true;
			PaneNote.ShowException(caption, ex);
		}
	}
}
