/*
 * Editor for an image document, with an overlay canvas of shapes shown through an ImageEditorView.
 * CreateContentControl builds the view, and OpenFile1 writes into it, so the view must exist
 * before a file opens. OnCommand routes each command to a handler. Each handler is called once
 * with cc.InUpdate to report whether it is enabled, then again to act. Undoable edits pass a do
 * action and an undo action to RunOperation or BeginOperation; each pair captures the element or
 * prior value it needs. Selection changes and scaling increment SelectionForPropertiesChangeCount,
 * and the selection pages are built from the visible selection frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
	public class ImageEditor : Editor {
		public enum ViewMode {
			Edit,
			Preview,
		}

		/// <summary>
		/// Created by CreateContentControl and used by almost every command.
		/// </summary>
		private ImageEditorView _mView;
		/// <summary>
		/// Null until OpenFile1 runs; replaced on every open.
		/// </summary>
		private ImageDocument _mImageDocument;

		protected override void OpenFile1(IUrl url) {
			_mImageDocument = new ImageDocument();
			_mImageDocument.Load(url);
			_mView.ImageView.ImageDocument = _mImageDocument;
		}

		public ViewMode CurrentViewMode { get; set; }
		
		public ImageDocument ImageDocument { get { return _mImageDocument; } }

		public ImageEditor() {
			EnableToolBar = true;
			EnableToolBarBottom = true;
			CurrentViewMode = ViewMode.Edit;
			HeaderTitle = "Image Editor";
		}

		protected override void InitializeComponent1() {
			base.InitializeComponent1();
		}

		protected override UIElement CreateContentControl() {
			_mView = new ImageEditorView();
			// Every selection change bumps SelectionForPropertiesChangeCount through this handler.
			_mView.ImageView.SelectionLayer.SelectionChanged += SelectionLayer_SelectionChanged;
			return _mView;
		}

		private void SelectionLayer_SelectionChanged(object sender, EventArgs e) {
			SelectionForPropertiesChangeCount += 1;
		}

		protected override void InitializeToolBar(CustomToolBar menu) {
			new EditPropertiesCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new ImageSourceScaleCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new ImageSourceSaveWebPageCommand().AddTo(menu, this);
		}

		protected override void InitializeToolBarBottom(CustomToolBar menu) {
			new EditPropertiesDocumentCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new ViewZoomResetCommand().AddTo(menu, this);
			new ViewZoomDecreaseCommand().AddTo(menu, this);
			new ViewZoomIncreaseCommand().AddTo(menu, this);
		}

		public override void BuildContextMenu(ContextMenu menu) {
			new EditCutCommand().AddTo(menu, this);
			new EditCopyCommand().AddTo(menu, this);
			new EditPasteCommand().AddTo(menu, this);
			new EditDeleteCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new EditPropertiesCommand().AddTo(menu, this);
			new EditPropertiesDocumentCommand().AddTo(menu, this);
			Command.AddSeparator(menu);
			new MenuMiscAdvancedCommand().AddTo(menu, this);
			// Debug entries are added to the menu only when the application runs in debug mode.
			if (GlobalVariables.IsInDebugMode) {
				Command.AddSeparator(menu);
				new MenuContextDebugCommand().AddTo(menu, this);
			}
		}

		protected void Reconfigure() {
		}

		/// <summary>
		/// Adds a fixed 100x100 rounded RectShape with text to the overlay; disabled for read-only
		/// documents.
		/// </summary>
		protected bool OnDebugAddShapeCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly;
				return true;
			}

			var newel = (FrameworkElement)null;
			var ns = new RectShape();
			ns.Height = 100;
			ns.Width = 100;
			ns.Background = Brushes.Tomato;
			ns.BorderBrush = Brushes.OrangeRed;
			ns.BorderThickness = new Thickness(4);
			ns.CornerRadius = new CornerRadius(10, 10, 10, 10);
			ns.Content = "hello world";
			newel = ns;

			// Steps
			RunOperation(cc.OperationName,
				() => {
					// The same element instance is captured by both steps, so undo removes exactly
					// what was added and redo re-adds that object.
					_mImageDocument.Overlay.CanvasFile.Content.Children.Add(newel);
				},
				() => {
					_mImageDocument.Overlay.CanvasFile.Content.Children.Remove(newel);
				});
			return true;
		}

		/// <summary>
		/// Adds a line from (100,100) to (200,200) to the overlay, undoable the same way as the
		/// rectangle.
		/// </summary>
		protected bool OnDebugAddLineShapeCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly;
				return true;
			}

			var newel = (FrameworkElement)null;
			var ns = new LineShape();
			ns.X1 = 100;
			ns.Y1 = 100;
			ns.X2 = 200;
			ns.Y2 = 200;
			newel = ns;

			// Steps
			RunOperation(cc.OperationName,
				() => {
					_mImageDocument.Overlay.CanvasFile.Content.Children.Add(newel);
				},
				() => {
					_mImageDocument.Overlay.CanvasFile.Content.Children.Remove(newel);
				});
			return true;
		}

		protected bool OnDebugMoveEndCommand(CommandContext cc) {
			// Uses the first selected element only when it is a LineShape; in that case the update
			// pass enables the command.
			var ls = SelectedElements.FirstOrDefault() as LineShape; 
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly && ls != null;
				return true;
			}

			// Absolute end-point values are saved before the change so undo restores them
			// directly; e.g. end (200,200) moves to (210,220) and undo sets (200,200) again.
			double oldx = ls.X2;
			double oldy = ls.Y2;

			// Steps
			RunOperation(cc.OperationName,
				() => {
					ls.X2 += 10;
					ls.Y2 += 20;
				},
				() => {
					ls.X2 = oldx;
					ls.Y2 = oldy;
				});
			return true;
		}

		protected bool OnImageSourceScaleCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly;
				return true;
			}

			var dlg = new GenericDialog<ScaleImageDialogPage>();
			bool? rslt = dlg.Run(this);
			// A cancelled dialog marks the command aborted, and no operation is recorded.
			if (!rslt.IsTrue()) {
				cc.IsAborted = true;
				return true;
			}

			// The scaled source is computed once, outside the steps, so redo reapplies the same
			// image. The document and the displayed Image are updated together in both directions.
			var ns = dlg.Page.Transform(_mImageDocument);
			var old = _mImageDocument.ImageSource;

			// Steps
			RunOperation(cc.OperationName,
				() => {
					_mImageDocument.ImageSource = ns;
					_mView.Image.Source = ns;
					SelectionForPropertiesChangeCount += 1;
				},
				() => {
					_mImageDocument.ImageSource = old;
					_mView.Image.Source = old;
					SelectionForPropertiesChangeCount += 1;
				});
			return true;
		}

		protected bool OnImageSourceSaveWebPageCommand(CommandContext cc) {
			if (cc.InUpdate) {
				// Enabled only when the editor has a current URL, which the page is given as its
				// image file.
				cc.IsEnabled = !IsReadOnly && (CurrentUrl != null);
				return true;
			}

			var dlg = new GenericDialog<GenerateWebPageDialogPage>();
			dlg.InitializeComponent();
			dlg.Page.ImageFile = CurrentUrl;
			dlg.Page.ImageDocument = ImageDocument;
			bool? rslt = dlg.Run(this);
			if (!rslt.IsTrue()) {
				cc.IsAborted = true;
				return true;
			}

			if (ImageDocument.SourceUrl != null && !CurrentUrl.Equals(ImageDocument.SourceUrl)) {
				// Newly saved file actually gets saved to the folder where the original image
				// is located in hopes of the original image perhaps already being saved in the
				// final synchronized location, where it can then be shared with its web-ized surroundings.
				// This means that it won't actually be found here at this two-classes-over layer.
				// So, shift over to where it was written.
				SetCurrentUrl(ImageDocument.SourceUrl);
			}
			return true;
		}

		public IEnumerable<FrameworkElement> SelectedElements { get { return _mView.ImageView.SelectionLayer.SelectedElements; } }
		public IEnumerable<SelectionFrame> SelectedFrames { get { return _mView.ImageView.SelectionLayer.VisibleFrames; } }

		protected bool OnEditDeleteCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = !IsReadOnly && (SelectedElements.FirstOrDefault() != null);
				return true;
			}

			// Steps
			var op = BeginOperation(cc);
			var coll = _mView.ImageView.SelectionLayer.SelectionRoot.Children;
			// The selection is copied to an array so the loop does not enumerate a collection that
			// the removal actions change.
			foreach (var e in SelectedElements.ToArray()) {
				var el = e as FrameworkElement;
				// Each element's index is recorded before any removal so undo can re-insert it at
				// that position.
				var pos = coll.IndexOf(el);
				// Each change removes the element's selection frame and then the element; undo
				// restores a frame with SetFrame(el, false) and re-inserts the element. All
				// changes run as one operation.
				Action action1 = () => {
					_mView.ImageView.SelectionLayer.RemoveFrame(el);
					coll.Remove(el);
				};
				Action action2 = () => {
					_mView.ImageView.SelectionLayer.SetFrame(el, false);
						coll.Insert(pos, el);
				};
				op.AddChange(action1, action2);
			}
			op.Run();
			return true;
		}

		#region Properties and Commands

		public override bool HasProperties { get { return true; } }

		/// <summary>
		/// The properties pane receives a snapshot array of the currently visible selection frames.
		/// </summary>
		public override object SelectionForProperties { get { return SelectedFrames.ToArray(); } }

		public override void LoadDocumentPropertyPages(PropertiesPane pane) {
			var bag = new ImageEditorPropertyHolder(this);
			pane.AddPage<ImageSourceBasicDialogPage>().IsEnabled = true;
			pane.AddPage<ImageSourceBasicDialogPage>().PropertiesPanePropertyBag = new PropertyBag(bag);

			InitialLoadDocumentPropertyPages(pane);
		}

		public override void LoadSelectionPropertyPages(PropertiesPane pane) {
			var bag = new ImageEditorSelectionPropertyBag(this);

			// All returns true for an empty sequence, so with no frames selected the shape pages
			// are enabled.
			var allrect = SelectedFrames.All(p => p.Target is RectShape);

			pane.AddPage<ShapeTextDialogPage>().IsEnabled = allrect;
			pane.AddPage<ShapeTextDialogPage>().PropertiesPanePropertyBag = bag;

			pane.AddPage<TextFontBasicDialogPage>().IsEnabled = allrect;
			pane.AddPage<TextFontBasicDialogPage>().PropertiesPanePropertyBag = bag;

			pane.AddPage<TextColorDialogPage>().IsEnabled = allrect;
			pane.AddPage<TextColorDialogPage>().PropertiesPanePropertyBag = bag;

			pane.AddPage<BorderStyleBasicDialogPage>().IsEnabled = allrect;
			pane.AddPage<BorderStyleBasicDialogPage>().PropertiesPanePropertyBag = bag;
		}

		#endregion Properties and Commands

		public override object GetDefault(SyncPath path) {
			return base.GetDefault(path);
		}

		public override object LookupProperty(SyncPath path, bool useDefault) {
			// When a default is requested, the base lookup is skipped and GetDefault answers.
			if (useDefault) {
				return GetDefault(path);
			}
			return base.LookupProperty(path, useDefault);
		}

		public override bool SetProperty(SyncPath path, object value) {
			return base.SetProperty(path, value);
		}

		#region Zoom Commands

		/// <summary>
		/// Steps down by 0.1 while the scale is above 0.1; e.g. at 0.15 it is still enabled and
		/// moves to 0.05, after which it disables.
		/// </summary>
		protected bool OnViewZoomDecreaseCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = _mView.ImageView.Scale > 0.1;
				return true;
			}
			_mView.ImageView.Scale -= 0.1;
			return true;
		}

		/// <summary>
		/// Steps up by 0.1 and is enabled only while the scale is below 100.
		/// </summary>
		protected bool OnViewZoomIncreaseCommand(CommandContext cc) {
			if (cc.InUpdate) {
				cc.IsEnabled = _mView.ImageView.Scale < 100;
				return true;
			}
			_mView.ImageView.Scale += 0.1;
			return true;
		}

		protected bool OnViewZoomResetCommand(CommandContext cc) {
			if (cc.InUpdate) {
				// Enabled whenever the scale is anything other than exactly 1.
				cc.IsEnabled = _mView.ImageView.Scale != 1;
				return true;
			}
			_mView.ImageView.Scale = 1;
			return true;
		}
	
		#endregion Zoom Commands

		protected bool OnEditSelectAllCommand(CommandContext cc) {
			if (cc.InUpdate) {
				// Select All is offered only when the overlay canvas holds at least one element.
				cc.IsEnabled = _mView.ImageView.OverlayCanvas.Children.Count > 0;
				return true;
			}
			_mView.ImageView.SelectionLayer.SelectAll(true);
			return true;
		}

		protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method) {
			// The current file's own extension, when it has one, is listed ahead of the default
			// image extension.
			if (CurrentUrl != null && !CurrentUrl.Extension.IsNull()) {
				dlg.AddExtensionList(FileExtensions.Image.Type, CurrentUrl.Extension);
			}
			dlg.AddExtensionList(FileExtensions.Image.Type, FileExtensions.Image.DefaultExtension);
			dlg.AddAll();
		}

		protected override void SaveToFile(IUrl url, SaveMethod method) {
			// Writes through the image document whatever save method is chosen.
			ImageDocument.Save(url);
		}

		#region AppWindow Methods

		// Object that is currently supplying the current first/second responders
		public override object GetFirstResponder() {
			// The view acts as the first responder for commands.
			return _mView;
		}

		// Top-level dispatcher
		public override bool OnCommand(CommandContext cc) {
			// Types are checked in this order. Debug commands are matched by name, and anything
			// unmatched falls through to the base editor.
			if (cc.Command is EditDeleteCommand) {
				return OnEditDeleteCommand(cc);
			}

			if (cc.Command is EditSelectAllCommand) {
				return OnEditSelectAllCommand(cc);
			}

			if (cc.Command is ViewZoomDecreaseCommand) {
				return OnViewZoomDecreaseCommand(cc);
			}

			if (cc.Command is ViewZoomIncreaseCommand) {
				return OnViewZoomIncreaseCommand(cc);
			}

			if (cc.Command is ViewZoomResetCommand) {
				return OnViewZoomResetCommand(cc);
			}

			if (cc.Command is ImageSourceScaleCommand) {
				return OnImageSourceScaleCommand(cc);
			}

			if (cc.Command is ImageSourceSaveWebPageCommand) {
				return OnImageSourceSaveWebPageCommand(cc);
			}

			if (cc.IsDebugCommand("add-shape")) {
				return OnDebugAddShapeCommand(cc);
			}

			if (cc.IsDebugCommand("add-line-shape")) {
				return OnDebugAddLineShapeCommand(cc);
			}

			if (cc.IsDebugCommand("move-end")) {
				return OnDebugMoveEndCommand(cc);
			}
			return base.OnCommand(cc);
		}

		protected override void SelectPrimary1() {
			// Giving the selection layer keyboard focus makes it the primary selection target.
			_mView.ImageView.SelectionLayer.Focus();
		}

		#endregion AppWindow Methods
	}
}
