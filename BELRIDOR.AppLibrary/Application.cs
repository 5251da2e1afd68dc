/*
 * Lets the user pick a brush from one of several brush lists and apply it to a target property
 * chosen in the apply-target combo. The entries in that combo come from a PathList, which is
 * either UsePathList or a list picked from CustomApplication.OperateOn. Choosing a brush in the
 * table, editing the brush in the brush dialog, or resetting it each update the preview
 * rectangle's fill and pass the new brush, or null, to RunOperation under SelectedSyncPath.
 * Changing the apply target calls InitialLoadFromBag again, so the preview and the table selection
 * show the value stored for the new target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;
using D = System.Diagnostics;
using H = System.Windows.Controls.HeaderedContentControl;
using IO = System.IO;
using M = System.Windows.Media;
using Threading = System.Windows.Threading;
using T = System.Threading;

namespace BELRIDOR.AppLibrary
{
	public class TextColorDialogPage : DialogPage<TextColorPageContent>
	{
		public enum PathList
		{
			NotSet,
			Standard,
			Document,
			TableColumn,
			BordersAndBackground,
			BordersOnly,
			ChromeBordersOnly
		}
		
		/// <summary>
		/// Handles the item commands named Edit and Reset; every other command goes to the base
		/// page.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.IsItemCommand("Edit"))
				return OnEditCommand(cc);
			if (cc.IsItemCommand("Reset"))
				return OnResetCommand(cc);
			return base.OnCommand(cc);
		}
		
		protected bool OnEditCommand(CommandContext cc)
		{
			// In the update pass, Edit is enabled only while the preview has a brush to edit.
			if (cc.InUpdate)
			{
				cc.IsEnabled = Content._mPreview.Fill != null;
				return true;
			}
			
			// The factory wraps the current preview brush, and the dialog edits it through a
			// PropertyBag. Only a true result copies bf.Brush back to the preview and applies it;
			// a false or null result leaves everything unchanged.
			BrushFactory bf = new BrushFactory(Content._mPreview.Fill);
			
			GenericDialog<BrushPropertyBasicDialogPage> dlg = new GenericDialog<BrushPropertyBasicDialogPage>();
			dlg.InitializeComponent();
			dlg.Page.PropertyBag = new PropertyBag(bf);
			bool? result = dlg.Run(this);
			
			if (result.IsTrue())
			{
				Content._mPreview.Fill = bf.Brush;
				RunOperation(SelectedSyncPath, bf.Brush);
			}
				
			return true;
		}
		
		protected bool OnResetCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = Content._mPreview.Fill != null;
				return true;
			}
			
			// Reset clears the preview and applies null to the selected target path.
			Content._mPreview.Fill = null;
			RunOperation(SelectedSyncPath, null);
			
			return true;
		}

		public UIBrushListDataGridView ColorTable { get; internal set; }
		
		/// <summary>
		/// Starts at NotSet, the enum's default value, so the first LoadPathList call for any real
		/// list always fills the combo.
		/// </summary>
		PathList LastList { get; set; }
		
		/// <summary>
		/// When set, this overrides the list that would otherwise be chosen from
		/// CustomApplication.OperateOn.
		/// </summary>
		public PathList? UsePathList { get; set; }

		/// <summary>
		/// Reads the property name stored in the selected apply-target item, such as "BorderBrush"
		/// for the Borders entry.
		/// </summary>
		public string SelectedSyncPath { get { return Content.registry_first_ApplyTarget.GetControlString("Foreground"); } }
		
		public TextColorDialogPage()
		{
			Title = "Color";
			EnableOperations = true;
			EnableScrollViewer = false;
			InitializeComponent();
		}
		
		/// <summary>
		/// Adds seven brush lists and selects index 0 (Named Colors). ColorTable is created here so
		/// that it already exists when InitialLoadFromBag reads ColorTable.LoadedList.
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
			
			Content.registry_first_ColorList.AddComboBoxItem("Named Colors", BrushList.Named);
			Content.registry_first_ColorList.AddComboBoxItem("Named Linear, Vertical", BrushList.NamedLinearVertical);
			Content.registry_first_ColorList.AddComboBoxItem("Named Linear, Horizontal", BrushList.NamedLinearHorizontal);
			Content.registry_first_ColorList.AddComboBoxItem("Named Radial", BrushList.NamedRadial);
			Content.registry_first_ColorList.AddComboBoxItem("System Brushes", BrushList.System);
			Content.registry_first_ColorList.AddComboBoxItem("Custom", BrushList.UserDefined);
			Content.registry_first_ColorList.AddComboBoxItem("Used", BrushList.IsUse);
			Content.registry_first_ColorList.SelectedIndex = 0;
			
			ColorTable = new UIBrushListDataGridView();
			Content._mBody.Children.Add(ColorTable);
		}

		protected override void InitialLoadFromBag()
		{
			// The apply-target combo is rebuilt between the Custom.BeginLoad and Custom.EndLoad
			// calls.
			Custom.BeginLoad(Content.registry_first_ApplyTarget);
			
				if (UsePathList != null)
					LoadPathList(UsePathList.Value);
				else switch (CustomApplication.OperateOn)
				{
					case OperateOn.Document:
						LoadPathList(PathList.Document);
						break;
						
					case OperateOn.TableColumn:
						LoadPathList(PathList.TableColumn);
						break;
						
					default:
						LoadPathList(PathList.Standard);
						break;
				}
				
			Custom.EndLoad(Content.registry_first_ApplyTarget);
			
			// The table is filled on first load, when it has no LoadedList, or when NeedsRefresh
			// is set, by running the brush-list change handler directly.
			if (NeedsRefresh || !ColorTable.LoadedList.HasValue)
				OnSelectedItemChanged(Content.registry_first_ColorList);
			
			if (PropertyBag != null)
			{
				// Looks up the stored value for the selected target. Any value that is not a
				// Brush, null included, clears the preview, and the table selection then follows
				// the preview.
				object v = PropertyBag.LookupProperty(new SyncPath(SelectedSyncPath), false);
				
				if (v is M.Brush)
					Content._mPreview.Fill = (M.Brush)v;
				else
					Content._mPreview.Fill = null;
				
				ColorTable.SelectedBrush = Content._mPreview.Fill;
            }
			
			base.InitialLoadFromBag();
		}
		
		/// <summary>
		/// Returns early if the list is already loaded. A change of apply target re-enters here
		/// through InitialLoadFromBag, and without this check the combo would be cleared and reset
		/// to index 0, losing the user's choice.
		/// </summary>
		void LoadPathList(PathList list)
		{
			if (LastList == list)
				return;
				
			LastList = list;
			
			// Each entry has a label and the property name it stores. For example, Document shows
			// "Background" but stores "PageBackground". NotSet matches no case and leaves the
			// combo as it is.
			switch (list)
			{
				case PathList.TableColumn:
					Content.registry_first_ApplyTarget.Items.Clear();
					Content.registry_first_ApplyTarget.AddComboBoxItem("Background", "Background");
					Content.registry_first_ApplyTarget.SelectedIndex = 0;
					break;
					
				case PathList.Document:
					Content.registry_first_ApplyTarget.Items.Clear();
					Content.registry_first_ApplyTarget.AddComboBoxItem("Background", "PageBackground");
					Content.registry_first_ApplyTarget.AddComboBoxItem("Foreground", "PageForeground");
					Content.registry_first_ApplyTarget.SelectedIndex = 0;
					break;
					
				case PathList.Standard:
					Content.registry_first_ApplyTarget.Items.Clear();
					Content.registry_first_ApplyTarget.AddComboBoxItem("Background", "Background");
					Content.registry_first_ApplyTarget.AddComboBoxItem("Text", "Foreground");
					Content.registry_first_ApplyTarget.AddComboBoxItem("Borders", "BorderBrush");
					Content.registry_first_ApplyTarget.SelectedIndex = 0;
					break;
					
				case PathList.BordersAndBackground:
					Content.registry_first_ApplyTarget.Items.Clear();
					Content.registry_first_ApplyTarget.AddComboBoxItem("Background", "Background");
					Content.registry_first_ApplyTarget.AddComboBoxItem("Borders", "BorderBrush");
					Content.registry_first_ApplyTarget.SelectedIndex = 0;
					break;
					
				case PathList.BordersOnly:
					Content.registry_first_ApplyTarget.Items.Clear();
					Content.registry_first_ApplyTarget.AddComboBoxItem("Borders", "BorderBrush");
					Content.registry_first_ApplyTarget.SelectedIndex = 0;
					break;
					
				case PathList.ChromeBordersOnly:
					Content.registry_first_ApplyTarget.Items.Clear();
					Content.registry_first_ApplyTarget.AddComboBoxItem("Chrome Borders", "ChromeBorderBrush");
					Content.registry_first_ApplyTarget.SelectedIndex = 0;
					break;
			}
		}
		
		protected override bool OnSelectedItemChanged(object c)
		{
			// A change of brush list reloads the table. When the owner is a RichTextEditor, the
			// table is first given that editor's document. WithinLoading is raised around
			// LoadTable and lowered in finally, so an exception cannot leave it raised.
			if (c == Content.registry_first_ColorList)
			{
				if (Owner is RichTextEditor)
					ColorTable.TextDocument = ((RichTextEditor)Owner).TextBox.Document;
				
				try
				{
					WithinLoading++;
					ColorTable.LoadTable(Content.registry_first_ColorList.GetControlValue(BrushList.System));
				}
				finally
				{
					WithinLoading--;
				}
				
				return true;
			}

			// Picking a brush in the table shows it in the preview and applies it straight away.
			if (c == ColorTable)
			{
				Content._mPreview.Fill = ColorTable.SelectedBrush;
				RunOperation(SelectedSyncPath, ColorTable.SelectedBrush);
				return true;
			}
			
			// A new apply target reloads the preview from the bag for that path.
			if (c == Content.registry_first_ApplyTarget)
			{
				InitialLoadFromBag();
				return true;
			}

			return base.OnSelectedItemChanged(c);
		}
	}
}
