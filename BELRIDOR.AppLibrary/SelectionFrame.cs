/*
 * Draws an editing frame around a target element on an ancestor canvas, made of four edge strips
 * and ten knobbies laid out within an EdgeSize margin around the target. Setting Target hooks the
 * target's layout events, so UpdateFrame keeps the frame's position and size matched to the
 * target's screen bounds, and UpdateKnobbies chooses which handles show for that kind of target.
 * CopyTarget places a clone inside the frame and hides the original, so the frame and clone move
 * together; ReleaseCopy removes the clone and shows the original again. OnRenderSizeChanged lays
 * out every child whenever the frame's size changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class SelectionFrame : Canvas
	{
		#region Canvas - Canvas			
		/// <summary>
		/// Found on each access by walking up the visual tree; UpdateFrame converts screen points
		/// into this ancestor's coordinates, while calls such as Canvas.SetLeft still bind to the
		/// static members of the Canvas type.
		/// </summary>
		public Canvas Canvas
		{
			get { return this.FindVisualAncestor<Canvas>(); }
		}
		#endregion

		#region EdgeSize - double			
		/// <summary>
		/// Thickness of the margin around the target in which edges and knobbies sit; with 8, the
		/// frame is 16 wider and 16 taller than the target.
		/// </summary>
		public static double EdgeSize
		{
			get { return 8;  }
		}
		#endregion

		#region TopLeftKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie TopLeftKnobbie
		{
			get;set;
		}
		#endregion

		#region TopCenterKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie TopCenterKnobbie
		{
			get;set;
		}
		#endregion

		#region TopRightKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie TopRightKnobbie
		{
			get;set;
		}
		#endregion

		#region BottomLeftKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie BottomLeftKnobbie
		{
			get;set;
		}
		#endregion

		#region BottomCenterKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie BottomCenterKnobbie
		{
			get;set;
		}
		#endregion

		#region BottomRightKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie BottomRightKnobbie
		{
			get;set;
		}
		#endregion

		#region LeftCenterKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie LeftCenterKnobbie
		{
			get;set;
		}
		#endregion

		#region RightCenterKnobbie - SelectionFrameKnobbie			
		public SelectionFrameKnobbie RightCenterKnobbie
		{
			get;set;
		}
		#endregion

		#region StartKnobbie - SelectionFrameKnobbie
		/// <summary>
		/// The Start and End handles are placed from a LineShape clone's endpoints instead of from
		/// the frame's corners.
		/// </summary>
		public SelectionFrameKnobbie StartKnobbie
		{
			get; set;
		}
		#endregion

		#region EndKnobbie - SelectionFrameKnobbie
		public SelectionFrameKnobbie EndKnobbie
		{
			get; set;
		}
		#endregion
		
		#region TopEdge - SelectionFrameEdge			
		public SelectionFrameEdge TopEdge
		{
			get;set;
		}
		#endregion

		#region RightEdge - SelectionFrameEdge			
		public SelectionFrameEdge RightEdge
		{
			get;set;
		}
		#endregion

		#region BottomEdge - SelectionFrameEdge			
		public SelectionFrameEdge BottomEdge
		{
			get;set;
		}
		#endregion

		#region LeftEdge - SelectionFrameEdge			
		public SelectionFrameEdge LeftEdge
		{
			get;set;
		}
		#endregion

		#region TargetCopyLeft - double
		/// <summary>
		/// Left of the clone in the parent canvas: the frame's left plus EdgeSize, since
		/// OnRenderSizeChanged places the clone EdgeSize inside the frame. Setting 100 puts the
		/// frame at 92.
		/// </summary>
		public double TargetCopyLeft
		{
			get { return Canvas.GetLeft(this) + EdgeSize; }
			set { Canvas.SetLeft(this, value - EdgeSize); }
		}
		#endregion

		#region TargetCopyTop - double
		/// <summary>
		/// Same offset as TargetCopyLeft, applied vertically.
		/// </summary>
		public double TargetCopyTop
		{
			get { return Canvas.GetTop(this) + EdgeSize; }
			set { Canvas.SetTop(this, value - EdgeSize); }
		}
		#endregion
		
		#region Knobbies - IEnumerable<SelectionFrameKnobbie>
		/// <summary>
		/// Collected from the frame's visual descendants on each enumeration, not from the named
		/// properties.
		/// </summary>
		public IEnumerable<SelectionFrameKnobbie> Knobbies
		{
			get
			{
				return this.EnumerateVisualDecendents<SelectionFrameKnobbie>();
			}
		}
		#endregion

		#region Edges - IEnumerable<SelectionFrameEdge>
		public IEnumerable<SelectionFrameEdge> Edges
		{
			get
			{
				return this.EnumerateVisualDecendents<SelectionFrameEdge>();
			}
		}
		#endregion

		#region TargetCopy - FrameworkElement			
		/// <summary>
		/// Clone shown inside the frame after CopyTarget, and null otherwise; while it is set,
		/// UpdateFrame measures it instead of Target.
		/// </summary>
		public FrameworkElement TargetCopy
		{
			get;set;
		}
		#endregion

		#region Target - FrameworkElement
		FrameworkElement _mTarget;
		public FrameworkElement Target
		{
			get 
			{ 
				return _mTarget; 
			}
			// Unhooks the old target, then calls ReleaseCopy while Target is still the old one, so
			// the old target is shown again and its clone dropped. A null value hides the frame.
			// Any other value is hooked for size and layout events, given its handle set and sized
			// before the frame becomes visible.
			set
			{
				if(_mTarget != null)
				{
					_mTarget.SizeChanged -= _mTarget_SizeChanged;
					_mTarget.LayoutUpdated -= _mTarget_LayoutUpdated;
				}
				ReleaseCopy();
				_mTarget = value;
				if(_mTarget == null)
					Visibility = System.Windows.Visibility.Hidden;
				else
				{
					_mTarget.SizeChanged += _mTarget_SizeChanged;
					_mTarget.LayoutUpdated += _mTarget_LayoutUpdated;
					UpdateKnobbies();
					UpdateFrame();
					Visibility = System.Windows.Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Runs on every layout pass of the target or its clone, keeping the frame on the element's
		/// current bounds.
		/// </summary>
		void _mTarget_LayoutUpdated(object sender, EventArgs e)
		{
			UpdateFrame();
		}

		void _mTarget_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}
		#endregion

		#region Constructor()
		/// <summary>
		/// Children are added edges first, then knobbies, with Start and End last, so handles draw
		/// above the edges. Each handle's cursor is horizontal-only, vertical-only or all-direction
		/// according to its position.
		/// </summary>
		public SelectionFrame()
		{
			TopEdge = new SelectionFrameEdge();
			Children.Add(TopEdge);

			BottomEdge = new SelectionFrameEdge();
			Children.Add(BottomEdge);

			LeftEdge = new SelectionFrameEdge();
			Children.Add(LeftEdge);

			RightEdge = new SelectionFrameEdge();
			Children.Add(RightEdge);

			LeftCenterKnobbie = new SelectionFrameKnobbie();
			LeftCenterKnobbie.Cursor = Cursors.SizeWE;
			Children.Add(LeftCenterKnobbie);

			RightCenterKnobbie = new SelectionFrameKnobbie();
			RightCenterKnobbie.Cursor = Cursors.SizeWE;
			Children.Add(RightCenterKnobbie);

			TopLeftKnobbie = new SelectionFrameKnobbie();
			TopLeftKnobbie.Cursor = Cursors.SizeAll;
			Children.Add(TopLeftKnobbie);

			TopCenterKnobbie = new SelectionFrameKnobbie();
			TopCenterKnobbie.Cursor = Cursors.SizeNS;
			Children.Add(TopCenterKnobbie);

			TopRightKnobbie = new SelectionFrameKnobbie();
			TopRightKnobbie.Cursor = Cursors.SizeAll;
			Children.Add(TopRightKnobbie);

			BottomLeftKnobbie = new SelectionFrameKnobbie();
			BottomLeftKnobbie.Cursor = Cursors.SizeAll;
			Children.Add(BottomLeftKnobbie);
			
			BottomCenterKnobbie = new SelectionFrameKnobbie();
			BottomCenterKnobbie.Cursor = Cursors.SizeNS;
			Children.Add(BottomCenterKnobbie);

			BottomRightKnobbie = new SelectionFrameKnobbie();
			BottomRightKnobbie.Cursor = Cursors.SizeAll;
			Children.Add(BottomRightKnobbie);

			StartKnobbie = new SelectionFrameKnobbie();
			StartKnobbie.Cursor = Cursors.Arrow;
			Children.Add(StartKnobbie);

			EndKnobbie = new SelectionFrameKnobbie();
			EndKnobbie.Cursor = Cursors.Arrow;
			Children.Add(EndKnobbie);
			
		}
		#endregion

		#region CopyTarget()
		/// <summary>
		/// Creates the clone only on the first call and reuses it after that; Target must be set.
		/// </summary>
		public void CopyTarget()
		{
			if(TargetCopy == null)
			{
				TargetCopy = Target.Clone<FrameworkElement>();
				Image srcImg = Target as Image;
				Image newImg = TargetCopy as Image;
				// A clone of an Image that does not already stretch to fill is fixed to the
				// source's rendered size and set to fill, so it keeps the displayed size when
				// resized.
				if(newImg != null && newImg.Stretch != Stretch.Fill)
				{
					newImg.Width = srcImg.ActualWidth;
					newImg.Height = srcImg.ActualHeight;
					newImg.Stretch = Stretch.Fill;
				}
				// As a child of the frame, the clone moves with it, and its layout events drive
				// UpdateFrame just as the target's do.
				Children.Add(TargetCopy);
				TargetCopy.SizeChanged += _mTarget_SizeChanged;
				TargetCopy.LayoutUpdated += _mTarget_LayoutUpdated;
			}
			TargetCopy.Visibility = Visibility.Visible;
			Target.Visibility = Visibility.Hidden;
		}
		#endregion;

		#region ReleaseCopy()
		/// <summary>
		/// With no clone, this only re-shows the target. Otherwise it unhooks and removes the
		/// clone, shows the target and calls UpdateFrame, which now measures Target and moves the
		/// frame back onto it.
		/// </summary>
		public void ReleaseCopy()
		{
			if(TargetCopy == null)
			{
				if(Target != null)
					Target.Visibility = Visibility.Visible;
				return;
			}
			Children.Remove(TargetCopy);
			TargetCopy.SizeChanged -= _mTarget_SizeChanged;
			TargetCopy.LayoutUpdated -= _mTarget_LayoutUpdated;
			TargetCopy = null;
			Target.Visibility = Visibility.Visible;
			UpdateFrame();
		}
		#endregion

		#region UpdateFrame()
		/// <summary>
		/// Returns false and changes nothing when there is no element to measure or that element is
		/// not visible.
		/// </summary>
		public bool UpdateFrame()
		{
			FrameworkElement baseObj = (TargetCopy != null) ? TargetCopy : Target;
			if(baseObj == null)
				return false;
			if(!baseObj.IsVisible)
				return false;
			Rect bounds = baseObj.GetScreenBounds();

			// Grows the screen rectangle by EdgeSize on each side: a target at (100, 50) sized 200
			// by 80 gives a frame at (92, 42) sized 216 by 96, which is then converted into the
			// canvas's coordinates.
			bounds.X -= EdgeSize;
			bounds.Y -= EdgeSize;
			bounds.Width += EdgeSize + EdgeSize;
			bounds.Height += EdgeSize + EdgeSize;
			Point p = Canvas.PointFromScreen(bounds.Location);

			// With a clone, only the size is taken from it, and the frame's position is left to
			// whatever moved the frame.
			if(baseObj != TargetCopy)
			{
				Canvas.SetLeft(this, p.X);
				Canvas.SetTop(this, p.Y);
			}
			Width = bounds.Width;
			Height = bounds.Height;
			return true;
		}
		#endregion

		#region UpdateKnobbies()
		/// <summary>
		/// Shows everything first, so hiding choices made for a previous target don't carry over.
		/// Then the first matching case applies. A LineShape shows only the Start and End handles.
		/// A style named IndexKeyword, compared without case, hides all knobbies but keeps the
		/// edges. An element inside an InlineUIContainer keeps only the right, bottom-right and
		/// bottom-center knobbies. Any other target keeps every handle and edge. Target must be
		/// non-null.
		/// </summary>
		protected void UpdateKnobbies()
		{
			// reset visibility back
			foreach(SelectionFrameKnobbie knobbie in Knobbies)
				knobbie.Visibility = Visibility.Visible;
			foreach(SelectionFrameEdge edge in Edges)
				edge.Visibility = Visibility.Visible;

			bool isInsideInline = (Target.FindLogicalParent<InlineUIContainer>() != null);
			bool isIndex = false;
			object styleName = Target.LookupStyleName();
			if(Value.EqualNoCaseStringValue(styleName, "IndexKeyword"))
				isIndex = true;


			if(Target is LineShape)
			{
				foreach(SelectionFrameKnobbie knobbie in Knobbies)
					knobbie.Visibility = Visibility.Hidden;

				foreach(SelectionFrameEdge edge in Edges)
					edge.Visibility = Visibility.Hidden;

				StartKnobbie.Visibility = Visibility.Visible;
				EndKnobbie.Visibility = Visibility.Visible;
			}
			else if(isIndex)
			{
				// only allow dragging, not resizing
				foreach(SelectionFrameKnobbie knobbie in Knobbies)
					knobbie.Visibility = Visibility.Hidden;
			}
			else if(isInsideInline)
			{
				foreach(SelectionFrameKnobbie knobbie in Knobbies)
					knobbie.Visibility = Visibility.Hidden;
				RightCenterKnobbie.Visibility = Visibility.Visible;
				BottomRightKnobbie.Visibility = Visibility.Visible;
				BottomCenterKnobbie.Visibility = Visibility.Visible;
			}
		}
		#endregion

		#region OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		/// <summary>
		/// Lays out every child from the frame's new Width and Height: the clone at (EdgeSize,
		/// EdgeSize), the edges as EdgeSize-thick strips along each side, corner knobbies in the
		/// corners and center knobbies at the midpoints.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			double halfW = Width / 2;
			double halfH = Height / 2;
			double e = EdgeSize;
			double halfE = EdgeSize / 2;
			
			if(TargetCopy != null)
			{
				Canvas.SetLeft(TargetCopy, e);
				Canvas.SetTop(TargetCopy, e);
			}

			Canvas.SetLeft(TopEdge, 0);
			Canvas.SetTop(TopEdge, 0);
			TopEdge.Width = Width;
			TopEdge.Height = e;

			Canvas.SetLeft(RightEdge, Width - e);
			Canvas.SetTop(TopEdge, 0);
			RightEdge.Width = e;
			RightEdge.Height = Height;

			Canvas.SetLeft(BottomEdge, 0);
			Canvas.SetTop(BottomEdge, Height - e);
			BottomEdge.Width = Width;
			BottomEdge.Height = e;

			Canvas.SetLeft(LeftEdge, 0);
			Canvas.SetTop(LeftEdge, 0);
			LeftEdge.Width = e;
			LeftEdge.Height = Height;

			// Start and End follow the endpoints of a LineShape clone, offset by half of EdgeSize;
			// without such a clone they keep their last positions.
			LineShape ls = TargetCopy as LineShape;
			if(ls != null)
			{
				Canvas.SetLeft(StartKnobbie, ls.X1 + halfE);
				Canvas.SetTop(StartKnobbie, ls.Y1 + halfE);
				Canvas.SetLeft(EndKnobbie, ls.X2 + halfE);
				Canvas.SetTop(EndKnobbie, ls.Y2 + halfE);
			}
			Canvas.SetLeft(TopLeftKnobbie, 0);
			Canvas.SetTop(TopLeftKnobbie, 0);

			// Centers an EdgeSize-wide handle on the midpoint: with Width 216, its left is 108 - 4
			// = 104.
			Canvas.SetLeft(TopCenterKnobbie, halfW - halfE);
			Canvas.SetTop(TopCenterKnobbie, 0);

			Canvas.SetLeft(TopRightKnobbie, Width - e);
			Canvas.SetTop(TopRightKnobbie, 0);

			Canvas.SetLeft(RightCenterKnobbie, Width - e);
			Canvas.SetTop(RightCenterKnobbie, halfH - halfE);

			Canvas.SetLeft(BottomRightKnobbie, Width - e);
			Canvas.SetTop(BottomRightKnobbie, Height - e);

			Canvas.SetLeft(BottomCenterKnobbie, halfW - halfE);
			Canvas.SetTop(BottomCenterKnobbie, Height - e);

			Canvas.SetLeft(BottomLeftKnobbie, 0);
			Canvas.SetTop(BottomLeftKnobbie, Height - e);

			Canvas.SetLeft(LeftCenterKnobbie, 0);
			Canvas.SetTop(LeftCenterKnobbie, halfH - halfE);

		}
		#endregion
	}
}
