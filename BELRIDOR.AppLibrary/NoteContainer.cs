/*
 * Grid that stacks a note panel over a content panel in the same cell; the note panel starts
 * collapsed and ShowNote toggles it. ShowException makes the note visible and hands the error to
 * the note.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BELRIDOR.AppLibrary
{
	public class NoteContainer : Grid
	{
		public DockPanel Bottom { get; private set; }
		public DockPanel Top { get; private set; }

		public UIElement Container
		{
			get
			{
				// Only the first child of each panel is treated as its content; the setters clear
				// the panel before adding, so it keeps a single child.
				if (Bottom.Children.Count == 0) return null;
				return Bottom.Children[0];
			}
			set
			{
				Bottom.Children.Clear();
				Bottom.Children.Add(value);
			}
		}
		public string NoteText
		{
			get { return PaneNote.TextBlock.Text; }
			set { PaneNote.TextBlock.Text = value; }
		}

		public PaneNote PaneNote
		{
			get
			{
				if (Top.Children.Count == 0) return null;
				return (PaneNote)Top.Children[0];
			}
			set
			{
				// The note itself is made visible; whether it actually shows depends on the
				// panel's visibility, which ShowNote controls.
				value.Visibility = Visibility.Visible;
				Top.Children.Clear();
				Top.Children.Add(value);
			}
		}
		public bool ShowNote
		{
			get
			{
				return Top.Visibility == Visibility.Visible;
			}
			set
			{
				if (value) Top.Visibility = Visibility.Visible;
				else Top.Visibility = Visibility.Collapsed;
			}
		}

		public NoteContainer()
		{
			Bottom = new DockPanel();
			Bottom.VerticalAlignment = VerticalAlignment.Stretch;
			Bottom.HorizontalAlignment = HorizontalAlignment.Stretch;
			Children.Add(Bottom);

			Top = new DockPanel();
			Top.VerticalAlignment = VerticalAlignment.Stretch;
			Top.HorizontalAlignment = HorizontalAlignment.Stretch;
			Top.Visibility = Visibility.Collapsed;
			Children.Add(Top);

			PaneNote = new PaneNote();
		}
		public void ShowException(string caption, Exception ex)
		{
			ShowNote = true;
			PaneNote.ShowException(caption, ex);
		}
	}
}
