/*
 * Provides a help mode for a window. The Help command toggles it and highlights each Control under
 * the attached element that has a context help id. While help mode is on, hovering opens a styled
 * popup showing that control's help tooltip. AttachPopups wires one root element, and
 * TogglePopupHelp and the MouseMove handler share the current control and popup, so at most one
 * popup is open. The popup's border takes its look from this object's dependency properties, which
 * the constructor gives defaults.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class HelpPopupManager : DependencyObject
		{
		/// <summary>
		/// BorderBrush, BorderThickness, CornerRadius, Background and Padding feed the popup
		/// Border's bindings in w_MouseMove. HasHelpEffect and PopupAnimation are applied directly.
		/// </summary>
		public static readonly DependencyProperty HelpActiveProperty = DependencyProperty.Register("HelpActive", typeof(bool), typeof(HelpPopupManager));
		public static readonly DependencyProperty HasHelpEffectProperty = DependencyProperty.Register("HasHelpEffect", typeof(Effect), typeof(HelpPopupManager));
		public static readonly DependencyProperty PopupAnimationProperty = DependencyProperty.Register("PopupAnimation", typeof(PopupAnimation), typeof(HelpPopupManager));
		public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(HelpPopupManager));
		public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(HelpPopupManager));
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(HelpPopupManager));
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(HelpPopupManager));
		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(HelpPopupManager));

 		/// <summary>
 		/// The setter is private, so only TogglePopupHelp flips help mode.
 		/// </summary>
 		public bool HelpActive
			{
			get { return (bool)GetValue(HelpActiveProperty); }
			private set { SetValue(HelpActiveProperty, value);}
			}
		public CornerRadius CornerRadius
			{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
			}
		public Effect HasHelpEffect
			{
			get { return (Effect)GetValue(HasHelpEffectProperty); }
			set { SetValue(HasHelpEffectProperty, value); }
			}
		public PopupAnimation PopupAnimation
			{
			get { return (PopupAnimation)GetValue(PopupAnimationProperty); }
			set { SetValue(PopupAnimationProperty, value); }
			}
		public Brush BorderBrush
			{
			get { return (Brush)GetValue(BorderBrushProperty); }
			set { SetValue(BorderBrushProperty, value); }
			}
		public Thickness BorderThickness
			{
			get { return (Thickness)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
			}
		public Brush Background
			{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
			}
		public HelpPopupManager()
			{
			// A zero-depth glow with radius 10, so the highlight reads as an outline rather than a
			// shadow.
			HasHelpEffect = new DropShadowEffect
				{
				Color = Colors.GreenYellow,
				BlurRadius = 10,
				ShadowDepth = 0
				};
			CornerRadius = new CornerRadius(5);
			PopupAnimation = PopupAnimation.Fade;
			BorderBrush = Brushes.Gray;
			BorderThickness = new Thickness(1);
			Background = Brushes.White;
			Padding = new Thickness(4);
			}
		public Thickness Padding
			{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
			}
		public void AttachPopups(UIElement w)
			{
			w.KeyDown += w_KeyDown;
			w.MouseMove += w_MouseMove;
			w.PreviewMouseDown += w_PreviewMouseDown;

			// The Help command (F1 by default in WPF) toggles help mode. CanExecute is always
			// true, so the command is never disabled.
			w.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Help,
				(x, y) =>
					{
					TogglePopupHelp(w);
					},
				(x, y) =>
					{
					y.CanExecute = true;
					}));
			}
		void w_PreviewMouseDown(object sender, MouseButtonEventArgs e)
			{
			}
		/// <summary>
		/// The control whose popup is open, and that popup. Both are null when no popup is shown.
		/// </summary>
		UIElement _mCurrentControl;
		Popup _mCurrentPopup;

		void w_MouseMove(object sender, MouseEventArgs e)
			{
			if (!HelpActive)
				return;
			var k = (UIElement)sender;
			// Hit-test at the mouse position, then climb to the nearest element, itself included,
			// that has a help id.
			var ht = VisualTreeHelper.HitTest((Visual)sender, e.GetPosition(k));
			UIElement c = null;
			if (ht != null)
				{
				c = ht.VisualHit.EnumerateParentsAndSelf<UIElement>().FirstOrDefault(p => Custom.GetContextHelpId(p) != null);
				}
			// Over nothing with a help id: close any popup and forget the control, so re-entering
			// that control opens its popup again.
			if (c == null)
				{
				if (_mCurrentPopup != null)
					if (_mCurrentPopup != null)
						{
						_mCurrentPopup.IsOpen = false;
						_mCurrentPopup = null;
						}
				_mCurrentControl = null;
				return;
				}
			// Still over the same control: keep the popup instead of rebuilding it on every move.
			if (c == _mCurrentControl)
				return;
			if (_mCurrentPopup != null)
				{
				_mCurrentPopup.IsOpen = false;
				_mCurrentPopup = null;
				}
			_mCurrentControl = c;
			var id = Custom.GetContextHelpId(c);
			bool too;
			ToolTipManager.Default.GetToolTip(id, true, out too);
			var ct = new CustomToolTip(id);
			ToolTipManager.Default.LoadCustomToolTip(ct);

			// Bound one-way to this manager, so later changes to its appearance properties reach a
			// popup that is open.
			var border = new Border();
			border.SetOneWayFromSourceBinding(Border.BorderBrushProperty, this);
			border.SetOneWayFromSourceBinding(Border.BorderThicknessProperty, this);
			border.SetOneWayFromSourceBinding(Border.PaddingProperty, this);
			border.SetOneWayFromSourceBinding(Border.CornerRadiusProperty, this);
			border.SetOneWayFromSourceBinding(Border.BackgroundProperty, this);
			border.Child = ct;

			_mCurrentPopup = new Popup();
			// WPF needs AllowsTransparency for PopupAnimation to play and for the area outside the
			// rounded corners to be transparent.
			_mCurrentPopup.AllowsTransparency = true;
			_mCurrentPopup.PopupAnimation = PopupAnimation;
			_mCurrentPopup.PlacementTarget = c;
			_mCurrentPopup.Child = border;
			_mCurrentPopup.IsOpen = true;
			}
		void w_KeyDown(object sender, KeyEventArgs e)
			{
			}
		/// <summary>
		/// Closes any popup first so none outlives help mode, then flips the mode and adds or
		/// removes the highlight on each Control under el that has a help id.
		/// </summary>
		private void TogglePopupHelp(UIElement el)
			{
			var p = _mCurrentPopup;
			if(p != null)
				{
				_mCurrentPopup = null;
				p.IsOpen = false;
				}
			_mCurrentControl = null;
			HelpActive = !HelpActive;
			foreach(var c in el.EnumerateLogicalDecendents<Control>())
				{
				var id = Custom.GetContextHelpId(c);
				if (!id.IsNull())
					{
					if(HelpActive)
						c.Effect = HasHelpEffect;
					else if(c.Effect == HasHelpEffect)
						c.Effect = null;
					}
				}	
			}
		}
	}
