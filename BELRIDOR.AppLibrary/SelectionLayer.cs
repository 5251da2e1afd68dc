/*
 * Hosts one element in a Grid and lays two canvases over it, one for SelectionFrame adorners and
 * the drop caret, the other for a translucent rubber band, so elements can be selected, moved and
 * resized in place. For a RichTextBox the frames follow the text selection's embedded element;
 * otherwise clicks on children of SelectionRoot drive the work. Mouse-down picks a Mode and
 * captures the mouse, and mouse moves edit the frames' target copies instead of the real elements.
 * Mouse-up or Escape ends in EndDragging, which records the difference as pre and post actions on
 * an editor Operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;
using System.Windows.Threading;

namespace BELRIDOR.AppLibrary
{
    public class SelectionLayer : Grid
    {
        /// <summary>
        /// Raised after clicks, rubber-band moves and SelectAll(true) change the selection;
        /// RecreateFrames, RemoveFrames and the SelectedElements setter change frames without
        /// raising it.
        /// </summary>
        public event EventHandler SelectionChanged;
        /// <summary>
        /// Gates focus-taking, click selection and rubber-banding; knob sizing and edge moving
        /// still work when it is false.
        /// </summary>
        public bool EnableSelection { get; set; }
        /// <summary>
        /// Panel whose direct children are the selectable items; edge moves, click selection,
        /// rubber-banding and SelectAll all need it set.
        /// </summary>
        public Panel SelectionRoot { get; set; }
        /// <summary>
        /// None when idle; the other modes last from mouse-down until EndDragging and decide what
        /// mouse moves do.
        /// </summary>
        public enum Mode { None, Sizing, Moving, Rubberbanding, }

        protected Mode CurrentMode { get; set; }
        protected DockPanel Body { get; set; }
        protected Canvas FrameLayer { get; set; }
        protected Canvas RubberbandLayer { get; set; }
        protected Rectangle Rubberband { get; set; }
        protected FrameworkElement Target { get; set; }
        protected RichTextBox TargetTextBox { get; set; }
        protected SelectionFrameKnobbie SelectedKnobbie { get; set; }
        /// <summary>
        /// Mouse position at mouse-down, in this layer's coordinates; the rubber band keeps it as
        /// its fixed corner.
        /// </summary>
        protected Point AnchorLocation { get; set; }
        /// <summary>
        /// Position of the previous mouse event; moves and resizes apply only the delta since it,
        /// so changes accumulate in the target copies.
        /// </summary>
        protected Point LastLocation { get; set; }
        protected DropTargetCaret DropTargetCaret { get; set; }
        /// <summary>
        /// Only frames whose WPF IsVisible is true, so frames taken off the canvas or hidden are
        /// skipped; moves, resizes and RenewFrames act on this set.
        /// </summary>
        public IEnumerable<SelectionFrame> VisibleFrames { get { return _mFrames.Where(p => p.IsVisible); } }
        /// <summary>
        /// Reading yields the targets of the visible frames; assigning clears every frame and
        /// frames each given element anew, giving duplicates a single frame, and does not raise
        /// SelectionChanged.
        /// </summary>
        public IEnumerable<FrameworkElement> SelectedElements { get { return VisibleFrames.Select(p => p.Target); } set { RemoveFrames(); foreach (var fi in value) { SetFrame(fi, false); } } }
        /// <summary>
        /// Frames created by GetFrame and not yet cleared by RemoveFrames; GetFrame looks here
        /// first, so an element gets at most one frame.
        /// </summary>
        List<SelectionFrame> _mFrames = new List<SelectionFrame>();
        /// <summary>
        /// Editor found from the wrapped element; EndDragging records its Operation there, and with
        /// no editor a drag changes nothing.
        /// </summary>
        protected Editor TargetEditor { get { return Target.FindEditor(); } }

        public SelectionLayer(FrameworkElement element)
        {
            // UI Root Hierarchy
            //   -Body
            //      -Target
            // FrameLayer
            //    - SelectionFrame1
            //    - SelectionFrame2
            Target = element;
            // Grid children added later draw on top, so the order Body, FrameLayer,
            // RubberbandLayer keeps frames above the content and the rubber band above the frames.
            Body = new DockPanel();
            Children.Add(Body);
            FrameLayer = new Canvas();
            Children.Add(FrameLayer);
            RubberbandLayer = new Canvas();
            Children.Add(RubberbandLayer);
            Rubberband = new Rectangle();
            // Not hit-testable, so clicks pass through the band to whatever lies under it.
            Rubberband.IsHitTestVisible = false;
            Rubberband.Visibility = Visibility.Hidden;
            { var c = System.Windows.Media.Colors.Blue; c.ScA = 0.2f; Rubberband.Fill = new SolidColorBrush(c); }
            { var c = System.Windows.Media.Colors.Black; c.ScA = 0.5f; Rubberband.StrokeThickness = 1.0; Rubberband.Stroke = new SolidColorBrush(c); }
            RubberbandLayer.Children.Add(Rubberband);
            Body.Children.Add(element);
            // handledEventsToo is true, so scrolls already handled by an inner ScrollViewer still
            // reposition the frames.
            AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(OnScrolled), true);
            // Only a RichTextBox target gets text-driven frames; for other targets TargetTextBox
            // stays null and RecreateFrames does nothing.
            TargetTextBox = element as RichTextBox;
            if (TargetTextBox != null)
            {
                TargetTextBox.SelectionChanged += new RoutedEventHandler(tbox_SelectionChanged);
                TargetTextBox.TextChanged += TargetTextBox_TextChanged;
            }
        }

        void TargetTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RecreateFrames();
        }

        void tbox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            RecreateFrames();
        }

        void OnScrolled(object sender, RoutedEventArgs e)
        {
            RenewFrames();
        }

        /// <summary>
        /// Replaces all frames with one around the selection's primary embedded element, or clears
        /// them when there is none; it runs after every text or selection change of the
        /// RichTextBox.
        /// </summary>
        public void RecreateFrames()
        {
            if (TargetTextBox != null)
            {
                var el = TargetTextBox.Selection.GetPrimaryEmbedded() as FrameworkElement;
                if (el != null)
                {
                    SetFrame(el, true);
                }
                else
                {
                    RemoveFrames();
                }
            }
        }

        /// <summary>
        /// Lets each visible frame recompute its placement after scrolling, without changing which
        /// elements are selected.
        /// </summary>
        public void RenewFrames()
        {
            foreach (var sf in VisibleFrames)
            {
                sf.UpdateFrame();
            }
        }

        /// <summary>
        /// With clear false the element is added to the existing selection, and an element that is
        /// already framed keeps its frame.
        /// </summary>
        public void SetFrame(FrameworkElement el, bool clear)
        {
            if (clear)
            {
                RemoveFrames();
            }
            GetFrame(el);
        }

        /// <summary>
        /// Detaches one frame: it drops the target copy, forgets the target and leaves the canvas,
        /// which also drops it from VisibleFrames.
        /// </summary>
        public void RemoveFrame(FrameworkElement el)
        {
            var last = GetOldFrame(el);
            if (last != null)
            {
                last.ReleaseCopy();
                last.Target = null;
                FrameLayer.Children.Remove(last);
            }
        }

        /// <summary>
        /// Releases every frame and empties the list; the drop caret is not a tracked frame, so it
        /// stays on the canvas.
        /// </summary>
        public void RemoveFrames()
        {
            foreach (var last in _mFrames)
            {
                last.ReleaseCopy();
                last.Target = null;
                FrameLayer.Children.Remove(last);
            }
            _mFrames.Clear();
        }

        /// <summary>
        /// Linear search by reference; returns null when the element has no frame.
        /// </summary>
        protected SelectionFrame GetOldFrame(FrameworkElement target)
        {
            foreach (var fi in _mFrames)
            {
                if (fi.Target == target)
                {
                    return fi;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the element's existing frame, or creates one, adds it to both the list and
        /// FrameLayer, and makes it visible.
        /// </summary>
        protected SelectionFrame GetFrame(FrameworkElement target)
        {
            {
                var fi = GetOldFrame(target);
                if (fi != null)
                {
                    return fi;
                }
            }
            var newFi = new SelectionFrame();
            _mFrames.Add(newFi);
            FrameLayer.Children.Add(newFi);
            newFi.Target = target;
            newFi.Visibility = Visibility.Visible;
            return newFi;
        }

        /// <summary>
        /// The caret is created on first use and reused afterwards; the nullable rect goes straight
        /// to DropTargetCaret.Set.
        /// </summary>
        public void SetDropCaret(Rect? rect)
        {
            if (this.DropTargetCaret == null)
            {
                this.DropTargetCaret = new DropTargetCaret();
                FrameLayer.Children.Add(this.DropTargetCaret);
            }
            this.DropTargetCaret.Set(rect);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Decides the drag from what was pressed, in this order: a resize knob, a frame edge, a
        /// direct child of SelectionRoot, then empty space, which starts the rubber band.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Set focus
            base.OnPreviewMouseLeftButtonDown(e);
            if (e.Handled)
            {
                return;
            }
            if (this.EnableSelection && this.Focusable)
            {
                // Handling the preview event also marks the paired bubbling MouseLeftButtonDown
                // handled, so the content below does not react to the click.
                e.Handled = true;
                this.Focus();
            }
            var knob = e.Source as SelectionFrameKnobbie;
            if (knob != null)
            {
                CurrentMode = Mode.Sizing;
                SelectedKnobbie = knob;
                AnchorLocation = e.GetPosition(this);
                LastLocation = e.GetPosition(this);
                // Every visible frame copies its target, because resizing works on the copies
                // until EndDragging applies them.
                foreach (var fi in VisibleFrames)
                {
                    fi.CopyTarget();
                }
                // Capture keeps move and up events coming here even after the pointer leaves the
                // layer, and OnMouseMove acts only while the mouse is captured.
                CaptureMouse();
                return;
            }

            var edge = e.Source as SelectionFrameEdge;
            if (edge != null && SelectionRoot != null)
            {
                StartMove(e);
                return;
            }
            SelectedKnobbie = null;

            // Shift is up when preceded by Down/Up combination so we can't test for ctrl click that way
            bool resetSelection = !Keyboard.IsKeyDown(Key.LeftShift);
            if (EnableSelection && SelectionRoot != null)
            {
                // Did we click on something we can select
                if (SelectionRoot.Children.Contains(e.Source as UIElement))
                {
                    // Only a direct child of SelectionRoot counts; with Left Shift held
                    // resetSelection is false and the child is added to the selection. The move
                    // starts at once, so press-and-drag moves the clicked child.
                    SetFrame(e.Source as FrameworkElement, resetSelection);
                    RaiseSelectionChanged();
                    StartMove(e);
                    return;
                }
                // Selection is being changed
                if (resetSelection)
                {
                    RemoveFrames();
                    RaiseSelectionChanged();
                }
                AnchorLocation = e.GetPosition(this);
                CurrentMode = Mode.Rubberbanding;
                // The band starts 1 by 1 at the anchor; OnMouseMove positions and sizes it.
                Rubberband.Width = 1;
                Rubberband.Height = 1;
                Rubberband.Visibility = Visibility.Visible;
                CaptureMouse();
            }
        }
        /// <summary>
        /// Clearing SelectedKnobbie makes EndDragging and OnMouseMove treat the drag as a move of
        /// all visible frames.
        /// </summary>
        void StartMove(MouseEventArgs e)
        {
            CurrentMode = Mode.Moving;
            SelectedKnobbie = null;
            AnchorLocation = e.GetPosition(this);
            LastLocation = e.GetPosition(this);
            // Copy size in case of resize
            foreach (var fi in VisibleFrames)
            {
                fi.CopyTarget();
            }
            CaptureMouse();
        }

        // Cancel operation
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled) return;
            if (e.Key == Key.Escape)
            {
                // Escape ends any drag with accept false, so no Operation is begun and the real
                // elements keep their values.
                EndDragging(false);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled) return;
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Any active mode ends here with accept true, including the rubber band, which is
            // simply hidden.
            if (CurrentMode != Mode.None)
            {
                EndDragging(true);
            }
        }

        /// <summary>
        /// Turns the copies into a recorded change, then resets the mode and releases capture in
        /// every case. Example: a frame whose copy moved from Left 50 to 40 yields a pre action
        /// setting Left to 40 and a post action setting it back to 50.
        /// </summary>
        protected void EndDragging(bool accept)
        {
            if (CurrentMode == Mode.Rubberbanding)
            {
                Rubberband.Visibility = Visibility.Collapsed;
            }
            else
            {
                Operation op = null;
                {
                    // Line endpoint drags and knob resizes are both recorded as Resize; only
                    // Mode.Moving is recorded as Move.
                    var action = "Resize";
                    if (CurrentMode == Mode.Moving)
                    {
                        action = "Move";
                    }
                    // With accept false or no editor, op stays null, no actions are recorded, and
                    // the real elements are left untouched.
                    if (accept && this.TargetEditor!=null)
                    {
                        op = this.TargetEditor.BeginOperation(action);
                    }
                    Action pre, post;
                    // Move single control
                    if (SelectedKnobbie != null && SelectedKnobbie == SelectedKnobbie.Frame.StartKnobbie)
                    {
                        var fi = SelectedKnobbie.Frame;
                        var el = fi.Target;
                        var ls = el as LineShape;
                        var lst = SelectedKnobbie.Frame.TargetCopy as LineShape;
                        // The old endpoint is captured now so the post action can restore it; the
                        // pre action copies the dragged endpoint from the line copy.
                        var oldx = ls.X1;
                        var oldy = ls.Y1;
                        pre = () => { ls.X1 = lst.X1; ls.Y1 = lst.Y1; fi.ReleaseCopy(); };
                        post = () => { ls.X1 = oldx; ls.Y1 = oldy; fi.ReleaseCopy(); };
                        if (op != null)
                        {
                            op.AddChange(pre, post);
                        }
                    }
                    // Move end point of single line
                    else if (SelectedKnobbie != null && SelectedKnobbie == SelectedKnobbie.Frame.EndKnobbie)
                    {
                        var fi = SelectedKnobbie.Frame;
                        var el = fi.Target;
                        var ls = el as LineShape;
                        var lst = SelectedKnobbie.Frame.TargetCopy as LineShape;
                        var oldx = ls.X2;
                        var oldy = ls.Y2;
                        pre = () => { ls.X2 = lst.X2; ls.Y2 = lst.Y2; fi.ReleaseCopy(); };
                        post = () => { ls.X2 = oldx; ls.Y2 = oldy; fi.ReleaseCopy(); };
                        if (op != null)
                        {
                            op.AddChange(pre, post);
                        }
                    }
                    // Move multiple controls
                    else if (SelectedKnobbie == null || SelectedKnobbie != SelectedKnobbie.Frame.EndKnobbie)
                    {
                        // ToArray takes a snapshot of the frames; every value below is read now
                        // and captured separately for each frame's closures.
                        foreach (var sf in VisibleFrames.ToArray())
                        {
                            var fi = sf;
                            Action img = null;
                            Action unimg = null;
                            {
                                var el = fi.Target;
                                var w = fi.TargetCopy.Width;
                                var h = fi.TargetCopy.Height;
                                var oldw = el.Width;
                                var oldh = el.Height;
                                var x = fi.TargetCopyLeft;
                                var y = fi.TargetCopyTop;
                                // Canvas.GetLeft and GetTop return NaN when unset, which is why
                                // the post action skips NaN values.
                                var oldx = Canvas.GetLeft(el);
                                var oldy = Canvas.GetTop(el);
                                var kn = SelectedKnobbie;
                                if (op != null)
                                {
                                    if (img == null)
                                    {
                                        img = () =>
                                        {
                                            // Size is applied only for resizes; a move leaves
                                            // Width and Height alone.
                                            if (kn != null)
                                            {
                                                el.Width = w;
                                                el.Height = h;
                                            }
                                            // Position is written only if the drag changed it, so
                                            // a Left or Top that was never set is not forced to a
                                            // value.
                                            if (x != oldx)
                                            {
                                                Canvas.SetLeft(el, x);
                                            }
                                            if (y != oldy)
                                            {
                                                Canvas.SetTop(el, y);
                                            }
                                            fi.ReleaseCopy();
                                        };
                                    }
                                    pre = img;
                                    if (unimg == null)
                                    {
                                        unimg = () =>
                                        {
                                            if (kn != null)
                                            {
                                                if (!oldw.IsNaN())
                                                {
                                                    el.Width = oldw;
                                                }
                                                if (!oldh.IsNaN())
                                                {
                                                    el.Height = oldh;
                                                }
                                            }
                                            if (x != oldx && !oldx.IsNaN())
                                            {
                                                Canvas.SetLeft(el, oldx);
                                            }
                                            if (y != oldy && !oldy.IsNaN())
                                            {
                                                Canvas.SetTop(el, oldy);
                                            }
                                            fi.ReleaseCopy();
                                        };
                                    }
                                    post = unimg;
                                    op.AddChange(pre, post);
                                }
                            }
                        }
                    }
                }
                if (op != null)
                {
                    op.TryRunWithUI();
                }
            }
            // This reset runs for every mode, including Mode.None when Escape arrives with no drag
            // in progress.
            SelectedKnobbie = null;
            CurrentMode = Mode.None;
            ReleaseMouseCapture();
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Without capture no drag is active and the event goes to the base handler; during a
            // drag the base handler is not called.
            if (!IsMouseCaptured)
            {
                base.OnMouseMove(e);
                return;
            }
            var pos = e.GetPosition(this);
            // Deltas are measured from the previous event, not from the anchor: moves from x 100
            // to 105 and then to 112 give deltas of 5 and then 7.
            var deltax = pos.X - LastLocation.X;
            var deltay = pos.Y - LastLocation.Y;
            LastLocation = pos;
            // continue rubberband
            if (CurrentMode == Mode.Rubberbanding)
            {
                // new Rect(point, point) normalizes the corners, so dragging up or left works:
                // anchor (100,100) and pos (60,80) give X 60, Y 80, width 40, height 20.
                var a = new Rect(AnchorLocation, pos);
                Canvas.SetLeft(Rubberband, a.X);
                Canvas.SetTop(Rubberband, a.Y);
                Rubberband.Width = a.Width;
                Rubberband.Height = a.Height;
                var box = this.Rubberband.GetScreenBounds();
                // Without Left Shift the selection is rebuilt on every move, so shrinking the band
                // deselects elements; with it held, frames accumulate and SetFrame avoids
                // duplicates.
                var resetSelection = !Keyboard.IsKeyDown(Key.LeftShift);
                if (resetSelection)
                {
                    RemoveFrames();
                }
                    
                // The foreach cast needs every child of SelectionRoot to be a FrameworkElement;
                // band and child are compared by the bounds GetScreenBounds returns.
                foreach (FrameworkElement chi in SelectionRoot.Children)
                {
                    var chiBox = chi.GetScreenBounds();
                    if (chiBox.IntersectsWith(box))
                    {
                        SetFrame(chi, false);
                    }
                }
                // SelectionChanged is raised on every move while banding, even when the set did
                // not change.
                RaiseSelectionChanged();
            }
            else if (CurrentMode == Mode.Moving)
            {
                foreach (var fi in VisibleFrames)
                {
                    // Moving shifts only TargetCopyLeft and TargetCopyTop; the real element moves
                    // only when the action recorded by EndDragging runs.
                    var x = fi.TargetCopyLeft + deltax;
                    var y = fi.TargetCopyTop + deltay;
                    fi.TargetCopyLeft = x;
                    fi.TargetCopyTop = y;
                    fi.UpdateFrame();
                }
            }
            else
            {
                if (SelectedKnobbie != null)
                {
                    var fi = SelectedKnobbie.Frame;
                    if (SelectedKnobbie == fi.StartKnobbie)
                    {
                        // An endpoint knob moves one end of the line copy by the delta.
                        var el = fi.TargetCopy;
                        var ls = el as LineShape;
                        ls.X1 = ls.X1 + deltax;
                        ls.Y1 = ls.Y1 + deltay;
                        fi.UpdateFrame();
                    }
                    else if (SelectedKnobbie == fi.EndKnobbie)
                    {
                        var el = fi.TargetCopy;
                        var ls = el as LineShape;
                        ls.X2 = ls.X2 + deltax;
                        ls.Y2 = ls.Y2 + deltay;
                        fi.UpdateFrame();
                    }
                    else
                        foreach (var sf in VisibleFrames)
                        {
                            // The handle is compared with fi, the grabbed knob's frame, while the
                            // changes go to sf, so one handle resizes every visible frame's copy
                            // the same way.
                            var el = sf.TargetCopy;
                            var x = sf.TargetCopyLeft + deltax;
                            var y = sf.TargetCopyTop + deltay;
                            var w = el.Width + deltax;
                            // Right and bottom sizes are clamped between MinWidth and MaxWidth, or
                            // MinHeight and MaxHeight, and then kept at least 1.
                            w = Math.Max(w, el.MinWidth);
                            w = Math.Min(w, el.MaxWidth);
                            var h = el.Height + deltay;
                            h = Math.Max(h, el.MinHeight);
                            h = Math.Min(h, el.MaxHeight);

                            h = Math.Max(h, 1.0);
                            w = Math.Max(w, 1.0);
                            if (SelectedKnobbie == fi.RightCenterKnobbie)
                            {
                                el.Width = w;
                            }
                            else if (SelectedKnobbie == fi.LeftCenterKnobbie)
                            {
                                // Left and top handles grow the size by the opposite delta and
                                // move that edge of the copy, keeping the far edge fixed, and
                                // clamp only to 1. Example: Left 50, Width 100, mouse from 200 to
                                // 190 gives deltax -10, so Left becomes 40 and Width 110, and the
                                // right edge stays at 150.
                                w = el.Width + -deltax;
                                w = Math.Max(w, 1.0);
                                sf.TargetCopyLeft = x;
                                el.Width = w;
                            }
                            else if (SelectedKnobbie == fi.BottomCenterKnobbie)
                            {
                                el.Height = h;
                            }
                            else if (SelectedKnobbie == fi.TopCenterKnobbie)
                            {
                                h = el.Height + -deltay;
                                h = Math.Max(h, 1.0);
                                sf.TargetCopyTop = y;
                                el.Height = h;
                            }
                            else if (SelectedKnobbie == fi.BottomRightKnobbie)
                            {
                                el.Width = w;
                                el.Height = h;
                            }
                            else if (SelectedKnobbie == fi.BottomLeftKnobbie)
                            {
                                w = el.Width + -deltax;
                                h = el.Height + deltay;
                                h = Math.Max(h, 1.0);
                                w = Math.Max(w, 1.0);
                                sf.TargetCopyLeft = x;
                                el.Width = w;
                                el.Height = h;
                            }
                            else if (SelectedKnobbie == fi.TopLeftKnobbie)
                            {
                                w = el.Width + -deltax;
                                h = el.Height + -deltay;
                                h = Math.Max(h, 1.0);
                                w = Math.Max(w, 1.0);
                                sf.TargetCopyLeft = x;
                                sf.TargetCopyTop = y;
                                el.Height = h;
                                el.Width = w;
                            }
                            else if (SelectedKnobbie == fi.TopRightKnobbie)
                            {
                                w = el.Width + deltax;
                                h = el.Height + -deltay;
                                h = Math.Max(h, 1.0);
                                w = Math.Max(w, 1.0);
                                sf.TargetCopyTop = y;
                                el.Width = w;
                                el.Height = h;
                            }

                            sf.UpdateFrame();
                        }
                }
            }
        }
        /// <summary>
        /// Throws when no SelectionRoot is set. false clears all frames without raising
        /// SelectionChanged; true adds a frame for each FrameworkElement child, keeps the existing
        /// frames, then raises it.
        /// </summary>
        public void SelectAll(bool select)
        {
            if (SelectionRoot == null)
            {
                throw new InvalidOperationException("No selection root is set.");
            }
            if (!select)
            {
                RemoveFrames();
                return;
            }
            else
            {
                foreach (FrameworkElement chi in SelectionRoot.Children.OfType<FrameworkElement>())
                {
                    SetFrame(chi, false);
                }
            }
            RaiseSelectionChanged();
        }

        void RaiseSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new EventArgs());
            }
        }
    }
}
