/*
 * Edits a XAML resource file that holds brushes, styles and table patterns, shown in one list
 * filtered by a type selector and, for styles, by a target selector. CreateContentControl builds
 * the view and wires selector changes to Reconfigure, which rebuilds the columns and rows through
 * RefreshList, AddColumns and EnumerateEntries. OnCommand sends edit commands to handlers that set
 * IsEnabled on the update pass and otherwise act; new, delete and rename run as undoable
 * operations whose redo and undo change ResourceFile, renew PreviewDictionary and refresh the
 * list. Copy and paste carry items through the clipboard under ClipboardType, and the selection
 * drives which properties pages are loaded.
 */
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// ResourceFile is the inherited XmlFile cast to XamlResourceFile, which CreateXmlFile
	/// supplies, so every resource read or write here goes through that one file object.
	/// </summary>
	public class ResourceEditor : Editor
	{
		public ResourceEditor()
		{
			HeaderTitle   = "Resource Editor";
			ContextHelpId = "Stylesheet_Editor";

			EnableToolBar    = true;
			CurrentViewMode  = ViewMode.List;
		}

		/// <summary>
		/// ViewMode has a single member, List, so the CurrentViewMode checks below expect List;
		/// their other branches return empty results or defer to the base class.
		/// </summary>
		public enum ViewMode
		{
			List
		}

		public ViewMode CurrentViewMode { get; set; }

		public ResourceEditorView View { get; set; }

		/// <summary>
		/// View is assigned only in CreateContentControl, so this property and everything built on
		/// it needs the content control to exist first.
		/// </summary>
		public ResourceEditorDataGridView ListView
		{
			get { return View.Table; }
		}

		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
		}

		/// <summary>
		/// Only the inner table's events are hooked here: selection changes mark the properties
		/// selection as changed, a double click opens the properties command, and either selector
		/// change reloads the list.
		/// </summary>
		protected override System.Windows.UIElement CreateContentControl()
		{
			System.Windows.Controls.Grid result = new System.Windows.Controls.Grid();

			View = new ResourceEditorView();
			result.Children.Add(View);

			ListView.Table.SelectionChanged += (a, b) =>
				{
					// The counter is inherited state; incrementing it on each table selection
					// change is the only link from the table to the properties selection.
					++SelectionForPropertiesChangeCount;
				};

			ListView.Table.MouseUp += Table_MouseUp;

			ListView.Table.MouseDoubleClick += ListView_MouseDoubleClick;

			View.TypeSelector.SelectionChanged += TypeSelector_SelectionChanged;
			View.TargetSelector.SelectionChanged += TargetSelector_SelectionChanged;

			return result;
		}

		/// <summary>
		/// Clicking the table moves the global OperateOn setting from Document to Text; any other
		/// value is left alone.
		/// </summary>
		private void Table_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (BELRIDOR.AppLibrary.CustomApplication.OperateOn == OperateOn.Document)
				BELRIDOR.AppLibrary.CustomApplication.OperateOn = OperateOn.Text;
		}

		protected override void InitializeToolBar(CustomToolBar menu)
		{
			new BELRIDOR.AppLibrary.EditNewCommand().AddTo(menu, this);
			new BELRIDOR.AppLibrary.StylesImportCommand().AddTo(menu, this);
			BELRIDOR.AppLibrary.Command.AddSeparator(menu);
			new BELRIDOR.AppLibrary.EditRenameCommand().AddTo(menu, this);
		}

		/// <summary>
		/// A read-only file gets only Copy from the edit group; the Advanced entry is always added,
		/// and the debug entry only when the global debug flag is set.
		/// </summary>
		public override void BuildContextMenu(System.Windows.Controls.ContextMenu menu)
		{
			if (IsReadOnly)
				new BELRIDOR.AppLibrary.EditCopyCommand().AddTo(menu, this);
			else
			{
				new BELRIDOR.AppLibrary.EditNewCommand().AddTo(menu, this);
				new BELRIDOR.AppLibrary.StylesImportCommand().AddTo(menu, this);
				BELRIDOR.AppLibrary.Command.AddSeparator(menu);
				new BELRIDOR.AppLibrary.EditCutCommand().AddTo(menu, this);
				new BELRIDOR.AppLibrary.EditCopyCommand().AddTo(menu, this);
				new BELRIDOR.AppLibrary.EditPasteCommand().AddTo(menu, this);
				new BELRIDOR.AppLibrary.EditDeleteCommand().AddTo(menu, this);
				BELRIDOR.AppLibrary.Command.AddSeparator(menu);
				new BELRIDOR.AppLibrary.EditRenameCommand().AddTo(menu, this);
				BELRIDOR.AppLibrary.Command.AddSeparator(menu);
				new BELRIDOR.AppLibrary.EditPropertiesCommand().AddTo(menu, this);
			}

			BELRIDOR.AppLibrary.Command.AddSeparator(menu);
			new MenuMiscAdvancedCommand().AddTo(menu, this);

			if (BELRIDOR.FoundationLibrary.GlobalVariables.IsInDebugMode)
			{
				BELRIDOR.AppLibrary.Command.AddSeparator(menu);
				new MenuContextDebugCommand().AddTo(menu, this);
			}
		}

		/// <summary>
		/// The list is made visible before refreshing; RefreshList repeats the List check, so
		/// calling it directly is also guarded.
		/// </summary>
		protected void Reconfigure()
		{
			ListView.Visibility = System.Windows.Visibility.Visible;

			if (CurrentViewMode == ViewMode.List)
				RefreshList();
		}

		/// <summary>
		/// Points the properties pane at this file's resource dictionary and clears any flow
		/// document before the base focus handling runs.
		/// </summary>
		protected override void OnPaneGotFocus()
		{
			PropertiesPane.PrimaryResourceDictionary = ResourceFile.ResourceDictionary;
			PropertiesPane.PrimaryFlowDocument = null;

			base.OnPaneGotFocus();
		}

		/// <summary>
		/// Columns are rebuilt first because AddColumns chooses the Type column from the current
		/// type selector value, which the new rows also depend on.
		/// </summary>
		protected void RefreshList()
		{
			if (CurrentViewMode != ViewMode.List)
				return;

			AddColumns();
			// EnumerateEntries is an iterator, so rows, their Order numbers and the table's note
			// text are produced only when the table enumerates this source.
			ListView.Table.ItemsSource = EnumerateEntries();
			ListView.Table.SortOn("ImageText");
		}

		/// <summary>
		/// Ignored while WithinLoading is above zero, so selection and loading steps do not open
		/// dialogs, and ignored for read-only files.
		/// </summary>
		private void ListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (WithinLoading > 0)
				return;

			if (IsReadOnly)
				return;

			new BELRIDOR.AppLibrary.EditPropertiesCommand().ExecuteOn(this);
		}

		private void TypeSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (WithinLoading > 0)
				return;

			// SelectedValue must hold a Type or null for this cast to succeed; the target selector
			// is enabled only for Style, so picking Brush or TablePattern disables it.
			System.Type type = (System.Type)View.TypeSelector.SelectedValue;

			View.TargetSelector.IsEnabled = type == typeof(System.Windows.Style);

			Reconfigure();
		}

		private void TargetSelector_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (WithinLoading > 0)
				return;

			Reconfigure();
		}

		public override object GetFirstResponder()
		{
			if (CurrentViewMode == ViewMode.List)
				return ListView;

			return this;
		}

		/// <summary>
		/// Checks run in this order and the first match wins; commands not matched here, such as
		/// EditPropertiesCommand, fall through to base.OnCommand.
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			if (cc.Command is BELRIDOR.AppLibrary.EditRenameCommand)
				return OnEditRenameCommand(cc);

			if (cc.Command is BELRIDOR.AppLibrary.EditCutCommand)
				return OnEditCutCommand(cc);

			if (cc.Command is BELRIDOR.AppLibrary.EditDeleteCommand)
				return OnEditDeleteCommand(cc);

			if (cc.Command is BELRIDOR.AppLibrary.EditCopyCommand)
				return OnEditCopyCommand(cc);

			if (cc.Command is BELRIDOR.AppLibrary.EditPasteCommand)
				return OnEditPasteCommand(cc);

			if (cc.Command is BELRIDOR.AppLibrary.EditNewCommand)
				return OnEditNewCommand(cc);

			if (cc.Command is BELRIDOR.AppLibrary.StylesImportCommand)
				return OnStylesImportCommand(cc);

			return base.OnCommand(cc);
		}

		protected override void SelectPrimary1()
		{
			if (CurrentViewMode == ViewMode.List)
			{
				ListView.Focus();
				return;
			}

			base.SelectPrimary1();
		}

		/// <summary>
		/// Custom clipboard format name: copy always stores the data under it, and paste enables
		/// itself and reads only from it. The field is static and shared by every editor instance.
		/// </summary>
		public static string ClipboardType = "XamlResource";

		protected string GetCopyData(ResourceEditorItem item)
		{
			return GetCopyData(new System.Collections.Generic.List<ResourceEditorItem> { item });
		}

		/// <summary>
		/// The branch is chosen from SelectedItem, the first selected item, and then applied to
		/// every item in items. Patterns are cloned into a new collection and returned as its
		/// element's XML; other resources are added to a new ResourceDictionary keyed by
		/// ResourceName and written with XamlWriter.Save.
		/// </summary>
		protected string GetCopyData(System.Collections.Generic.IEnumerable<ResourceEditorItem> items)
		{
			if (SelectedItem.TablePattern != null)
			{
				BELRIDOR.AppLibrary.TablePatternCollection collection = new BELRIDOR.AppLibrary.TablePatternCollection();

				foreach (ResourceEditorItem item in items)
					collection.Patterns.Add(item.TablePattern.Clone());

				return collection.Element.ToString();
			}
			else
			{
				System.Windows.ResourceDictionary dict = new System.Windows.ResourceDictionary();

				foreach (ResourceEditorItem item in items)
					dict.Add(item.ResourceName, item.Resource);

				string xaml = System.Windows.Markup.XamlWriter.Save(dict);

				return xaml;
			}
		}

		/// <summary>
		/// On the update pass Copy is enabled when something is selected; otherwise the selection
		/// is serialized by GetCopyData.
		/// </summary>
		protected bool OnEditCopyCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = SelectedItem != null;

				return true;
			}

			string data = GetCopyData(SelectedItems);

			// The clipboard is cleared first so no data from an earlier copy remains beside the
			// new formats.
			System.Windows.Clipboard.Clear();

			// Only resource dictionary XAML is also offered as standard Xaml text; table pattern
			// XML goes only under ClipboardType.
			if (SelectedItem.TablePattern == null)
				System.Windows.Clipboard.SetText(data, System.Windows.TextDataFormat.Xaml);

			System.Windows.Clipboard.SetData(ClipboardType, data);

			return true;
		}

		/// <summary>
		/// Cut passes the same context to copy and then delete; InUpdate is false on this path, so
		/// both perform their action.
		/// </summary>
		protected bool OnEditCutCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = SelectedItem != null;

				return true;
			}

			OnEditCopyCommand(cc);
			OnEditDeleteCommand(cc);

			return true;
		}

		protected bool OnEditDeleteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = SelectedItem != null;

				return true;
			}

			Operation op = BeginOperation(cc);

			// Both lists are snapshots taken now, because SelectedItems is a live projection of
			// the table selection that changes once RefreshList reloads the rows. Undo re-adds the
			// items in reverse order of their removal.
			System.Collections.Generic.List<ResourceEditorItem> undolist = System.Linq.Enumerable.Reverse(SelectedItems).ToList();
			System.Collections.Generic.List<ResourceEditorItem> redolist = new System.Collections.Generic.List<ResourceEditorItem>(SelectedItems);

			System.Action redo = () =>
			{
				foreach (ResourceEditorItem item in redolist)
					ResourceFile.Remove(item);

				RefreshList();
			};

			System.Action undo = () =>
			{
				foreach (ResourceEditorItem item in undolist)
					ResourceFile.Add(item);

				RefreshList();
			};

			op.AddChange(new ActionChange(redo, undo));
			op.Run();

			return true;
		}

		/// <summary>
		/// Pasted items are added directly, without an undoable operation, and each one triggers a
		/// preview renewal and list refresh.
		/// </summary>
		protected bool OnEditPasteCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = System.Windows.Clipboard.ContainsData(ClipboardType);

				return true;
			}

			string data = (string)System.Windows.Clipboard.GetData(ClipboardType);

			System.Collections.Generic.IEnumerable<ResourceEditorItem> list = ParseItems(data);

			foreach (ResourceEditorItem item in list)
			{
				// Example of the renaming below: if "Heading" exists, basename becomes "Heading1"
				// and i becomes 2; if that exists too, it becomes "Heading12", so digits
				// accumulate rather than replace. A key that is a Type, such as typeof(Paragraph),
				// is first turned into its Name string "Paragraph", so if no resource is named
				// "Paragraph", the item is stored under that string key instead of the type.
				object name = item.ResourceName;
				object resource = FindResource(item);

				if (resource != null)
				{
					// avoid duplicate; if the item is already present, add a number to the end of the name

					string basename = name as string;

					if (name is System.Type)
						basename = (name as System.Type).Name;

					name  = basename;
					int i = 1;

					item.ResourceName = name;

					while (FindResource(item) != null)
						item.ResourceName = name = basename = basename + i++;
				}

				// A pattern takes the final name as its own Name, which requires name to be a
				// string here, while other resources use name as the dictionary key.
				if (item.TablePattern != null)
				{
					item.TablePattern.Name = (string)name;
					ResourceFile.TablePatternCollection.Patterns.Add(item.TablePattern);
				}
				else
					ResourceFile.ResourceDictionary.Add(name, item.Resource);

				RenewPreviewDictionary();
				Reconfigure();

				// Selection moves to the resource of the first item that the parsed sequence
				// yields.
				SelectedResource = list.FirstOrDefault().Resource;
			}

			return true;
		}

		/// <summary>
		/// The format is detected by searching the text for the TablePatternCollection type name;
		/// anything else is loaded as a XamlResourceFile. Being an iterator, the parsing runs each
		/// time the result is enumerated.
		/// </summary>
		private System.Collections.Generic.IEnumerable<ResourceEditorItem> ParseItems(string data)
		{
			if (data.Contains(typeof(BELRIDOR.AppLibrary.TablePatternCollection).Name))
			{
				System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Parse(data);

				foreach (TablePattern item in new BELRIDOR.AppLibrary.TablePatternCollection(doc.Root).Patterns)
				{
					ResourceEditorItem r = new ResourceEditorItem(this, item.Name, item);

					yield return r;
				}

				yield break;
			}

			XamlResourceFile file = new XamlResourceFile();

			file.Load(data);
			file.LoadInternal();

			foreach (object item in file.EnumrateLocalResources(typeof(object)))
			{
				// Each resource's key is recovered by a reverse lookup in the loaded dictionary,
				// so an item's ResourceName may be a string or a Type.
				object name = file.ResourceDictionary.LookupResourceName(item);
				ResourceEditorItem r = new ResourceEditorItem(this, name, item);

				yield return r;
			}
		}

		protected bool OnEditNewCommand(CommandContext cc)
		{
			// The resource type is read before the update check because the enabled state depends
			// on it: New needs a writable file and a type selected.
			System.Type resourceType = View.TypeSelector.GetControlValue() as System.Type;

			if (cc.InUpdate)
			{
				cc.IsEnabled = !IsReadOnly && resourceType != null;

				return true;
			}

			System.Type targettype = View.TargetSelector.GetControlValue() as System.Type;

			// With no target chosen in the selector, new styles default to targeting Paragraph.
			if (targettype == null)
				targettype = typeof(System.Windows.Documents.Paragraph);

			GenericDialog<NewResourceDialogPage> dlg = new GenericDialog<NewResourceDialogPage>();

			dlg.InitializeComponent();

			// Brushes and table patterns have no target type, so the dialog's target field is
			// disabled for them instead of prefilled.
			if (resourceType.Is(typeof(System.Windows.Media.Brush)) || resourceType.Is(typeof(TablePattern)))
				dlg.Page.Content._mTargetType.IsEnabled = false;
			else
				dlg.Page.Content._mTargetType.SetControlValue(targettype);			

			bool? r = dlg.Run(this);

			string resourcename = dlg.Page.Content._mName.GetControlString();

			if (!r.IsTrue())
			{
				cc.IsAborted = true;

				return true;
			}

			// The dialog's target value replaces targettype, with the earlier value passed along
			// to GetControlValue.
			targettype = dlg.Page.Content._mTargetType.GetControlValue<System.Type>(targettype);

			Operation op = BeginOperation("New Resource");

			object resource = null;

			// A new brush starts as an empty SolidColorBrush, a pattern as a new TablePattern, and
			// every other type as a Style for the chosen target; CreateAddChange makes the
			// addition undoable.
			if (resourceType.Is(typeof(System.Windows.Media.Brush)))
				resource = new System.Windows.Media.SolidColorBrush();
			else if (resourceType.Is(typeof(TablePattern)))
				resource = new TablePattern();
			else
				resource = new System.Windows.Style { TargetType = targettype };
			
			op.AddChange(CreateAddChange(resourcename, resource));

			op.Run();

			return true;
		}

		protected bool OnEditRenameCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = !IsReadOnly && SelectedItem != null;

				return true;
			}

			ResourceEditorItem item = SelectedItem;

			GenericDialog<RenameResourceDialogPage> dlg = new GenericDialog<RenameResourceDialogPage>();

			dlg.InitializeComponent();

			// Only string keys prefill the new-name field, so a type-keyed style starts with an
			// empty name; the original key is always shown.
			if (SelectedItem.ResourceName is string)
				dlg.Page.Content._mName.SetControlValue(item.ResourceName);

			dlg.Page.Content._mOriginal.SetControlValue(item.ResourceName);
			// The option to update users of the name is shown only for styles and table patterns,
			// the two kinds Rename passes to the update hooks.
			dlg.Page.Content._mUpdate.SetVisible(item.ResourceStyle != null || item.TablePattern != null);

			bool? r = dlg.Run(this);

			string name = dlg.Page.Content._mName.GetControlString();

			if (!r.IsTrue())
			{
				cc.IsAborted = true;

				return true;
			}

			// old is null when the key is not a string, such as a Type key; Rename then falls back
			// to item.ResourceName.
			string old = item.ResourceName as string;
			bool updateTopics = dlg.Page.Content._mUpdate.IsChecked.IsTrue();

			bool b;

			// When updating users is chosen, every changed RichTextEditor is saved first, and a
			// failed save aborts the rename before anything changes.
			if (updateTopics)
			{
				b = this.MdiEditor.SaveAllChanged<RichTextEditor>();

				if (!b)
				{
					cc.IsAborted = true;

					return true;
				}
			}

			// Redo and undo call the same Rename with the names swapped, so undoing reverses the
			// rename and, when chosen, the user updates as well.
			System.Action redo = () => { Rename(item, old, name, updateTopics); };
			System.Action undo = () => { Rename(item, name, old, updateTopics); };

			Operation op = OperationManager.BeginOperation("Rename Resource");

			op.Originator = this;

			// With user updates the operation does not change the modified status, as Rename saves
			// the file itself in that case.
			if (updateTopics)
				op.ChangeModifiedStatus = false;

			op.AddChange(redo, undo);
			op.Run();

			return true;
		}

		/// <summary>
		/// Example: a style keyed by typeof(Paragraph) renamed to "Body" has old null, so the
		/// Paragraph type key is removed and "Body" added. Undo calls Rename(item, "Body", null),
		/// removing "Body" and adding the resource back under item.ResourceName, which still holds
		/// the type. Patterns are renamed inside the pattern collection instead.
		/// </summary>
		public void Rename(ResourceEditorItem item, string old, string name, bool updateTopics)
		{
			if (item.TablePattern != null)
			{
				ResourceFile.TablePatternCollection.Rename(old, name);
			}
			else
			{
				ResourceFile.ResourceDictionary.Remove((object)old ?? item.ResourceName);
				ResourceFile.ResourceDictionary.Add((object)name ?? item.ResourceName, item.Resource);
			}

			Reconfigure();

			RenewPreviewDictionary();

			SelectedResource = item.Resource;

			// Users are updated only for string-keyed resources and only when chosen, after the
			// file is saved so the hooks see the renamed resource on disk.
			if (old != null)
			{
				if (updateTopics)
				{
					SaveFile();

					if (item.TablePattern != null)
					{
						UpdateTablePatternUsers(old, name);
					}
					else if (item.ResourceStyle != null)
					{
						UpdateStyleUsers(old, name);
					}
				}
			}
		}

		/// <summary>
		/// Empty hook called by Rename with the old and new names after saving; overrides update
		/// the places that use a renamed table pattern.
		/// </summary>
		protected virtual void UpdateTablePatternUsers(string old, string newname)
		{
		}

		/// <summary>
		/// Empty hook called by Rename after saving; overrides update the places that use a renamed
		/// style.
		/// </summary>
		protected virtual void UpdateStyleUsers(string old, string newname)
		{
		}

		/// <summary>
		/// Import is always enabled; the command counts as aborted when the dialog returns false.
		/// </summary>
		protected bool OnStylesImportCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;

				return true;
			}

			GenericDialog<ImportResourcesDialogPage> dlg = new GenericDialog<ImportResourcesDialogPage>();

			bool? r = dlg.Run(this);

			cc.IsAborted = r.IsFalse();

			return true;
		}

		/// <summary>
		/// Always creates a XamlResourceFile whatever the url, which the ResourceFile cast relies
		/// on.
		/// </summary>
		protected override BELRIDOR.FoundationLibrary.XmlFile CreateXmlFile(BELRIDOR.FoundationLibrary.IUrl url)
		{
			return new XamlResourceFile();
		}

		/// <summary>
		/// LoadInternal runs before cloning so the preview copy holds the loaded resources, and the
		/// list is built last.
		/// </summary>
		protected override void OnOpened()
		{
			ResourceFile.LoadInternal();

			PreviewDictionary = ResourceFile.ResourceDictionary.Clone();

			Reconfigure();
		}

		protected override void OnAfterOpened()
		{
			PickInitialSelection();
		}

		/// <summary>
		/// The first local resource that is a brush or a style decides the starting type; a file
		/// with neither starts on TablePattern.
		/// </summary>
		protected void PickInitialSelection()
		{
			if (ResourceFile.ResourceDictionary == null)
				return;

			foreach (object item in ResourceFile.ResourceDictionary.EnumerateLocalResources<object>())
			{
				if (item is System.Windows.Media.Brush)
				{
					View.TypeSelector.SetControlValue(typeof(System.Windows.Media.Brush));
					return;
				}
				else if (item is System.Windows.Style)
				{
					View.TypeSelector.SetControlValue(typeof(System.Windows.Style));
					return;
				}
			}

			View.TypeSelector.SetControlValue(typeof(TablePattern));
		}

		public ResourceEditorItem SelectedItem
		{
			get { return SelectedItems.FirstOrDefault(); }
		}

		/// <summary>
		/// Cast is lazy, so each enumeration reflects the table's current selection; List is the
		/// only mode that yields items.
		/// </summary>
		public System.Collections.Generic.IEnumerable<ResourceEditorItem> SelectedItems
		{
			get
			{
				if (CurrentViewMode == ViewMode.List)
					return ListView.SelectedItems.Cast<ResourceEditorItem>();

				return new System.Collections.Generic.List<ResourceEditorItem>();
			}
		}

		public object SelectedResource
		{
			get
			{
				ResourceEditorItem item = SelectedItem;

				if (item == null)
					return null;

				return item.Resource;
			}
			// Rows are matched by reference equality. If no row matches, the type selector, and
			// for styles the target selector, is switched to the value's kind; the second search
			// relies on that selector change having reloaded the rows through the selection
			// handlers. With still no match, the selection is cleared.
			set
			{
				if (CurrentViewMode == ViewMode.List)
				{
					foreach (ResourceEditorItem item in ListView.Items)
					{
						if (item.Resource == value)
						{
							ListView.SelectedItem = item;
							return;
						}
					}

					if (value is System.Windows.Media.Brush)
						View.TypeSelector.SetControlValue(typeof(System.Windows.Media.Brush));
					else if (value is TablePattern)
						View.TypeSelector.SetControlValue(typeof(TablePattern));
					else if (value is System.Windows.Style)
					{
						View.TypeSelector.SetControlValue(typeof(System.Windows.Style));
						View.TargetSelector.SetControlValue((value as System.Windows.Style).TargetType);
					}

					foreach (ResourceEditorItem item in ListView.Items)
					{
						if (item.Resource == value)
						{
							ListView.SelectedItem = item;
							return;
						}
					}
				}

				ListView.SelectedItem = null;
			}
		}

		public TablePattern SelectedTablePattern
		{
			get
			{
				ResourceEditorItem item = SelectedItem;

				if (item == null)
					return null;

				return item.TablePattern;
			}
		}

		/// <summary>
		/// A clone of the resource dictionary, taken on open and replaced by RenewPreviewDictionary
		/// after each change.
		/// </summary>
		public System.Windows.ResourceDictionary PreviewDictionary { get; set; }

		/// <summary>
		/// Brushes report their runtime type, styles their TargetType, patterns the TablePattern
		/// type. Example: two styles targeting Paragraph give typeof(Paragraph); a Paragraph style
		/// plus a SolidColorBrush gives MultiplePropertyValue.Default. An empty selection gives
		/// null, and an item of none of the three kinds keeps the previous item's type.
		/// </summary>
		public object CommonSelectedType
		{
			get
			{
				System.Type type = null;
				System.Type last = null;

				foreach (ResourceEditorItem item in SelectedItems)
				{
					if (item.ResourceBrush != null)
						type = item.ResourceBrush.GetType();
					else if (item.ResourceStyle != null)
						type = item.ResourceStyle.TargetType;
					else if (item.TablePattern != null)
						type = item.TablePattern.GetType();

					if (type != last && last != null)
						return BELRIDOR.FoundationLibrary.MultiplePropertyValue.Default;

					last = type;
				}

				return type;
			}
		}

		/// <summary>
		/// Order, Name and Preview columns are always present; a Type column bound to TargetType is
		/// added for styles and one bound to ElementType for brushes, but none for patterns.
		/// </summary>
		protected virtual void AddColumns()
		{
			ListView.Table.GridView.Columns.Clear();

			ListView.Table.AddColumn("Order", "");
			ListView.Table.AddTemplatedColumn("Name", "Name", "DataGridIconTemplate");
			ListView.Table.AddXmlDataTemplateColumn("Preview", "Preview", "<Label MinWidth='100' Content='{Binding Preview}' />");

			System.Type type = View.TypeSelector.SelectedValue as System.Type;

			if (type == typeof(System.Windows.Style))
				ListView.Table.AddColumn("TargetType", "Type");
			else if (type.Is(typeof(System.Windows.Media.Brush)))
				ListView.Table.AddColumn("ElementType", "Type");
		}

		/// <summary>
		/// Order numbers start at 1 and follow enumeration order. Style and TablePattern have their
		/// own branches; any other selected type is enumerated as local resources of that type. A
		/// null ResourceFile yields no rows.
		/// </summary>
		protected System.Collections.Generic.IEnumerable<object> EnumerateEntries()
		{
			System.Type resourceType = View.TypeSelector.SelectedValue as System.Type;
			System.Type targetType = View.TargetSelector.SelectedValue as System.Type;
			int i = 1;

			if (ResourceFile != null)
			{
				if (resourceType == typeof(System.Windows.Style))
				{
					View.Table.NoteText = "there are no styles defined for the selected type".Paren();

					foreach (System.Windows.Style item in ResourceFile.EnumrateLocalStyles(targetType))
					{
						object resourceName = ResourceFile.ResourceDictionary.LookupResourceName(item);
						ResourceEditorItem r = new ResourceEditorItem(this, resourceName, item);

						r.Order = i++;

						yield return r;
					}
				}
				else if (resourceType == typeof(TablePattern))
				{
					View.Table.NoteText = "there are no defined table patterns".Paren();

					foreach (TablePattern item in ResourceFile.TablePatternCollection.Patterns)
					{
						ResourceEditorItem r = new ResourceEditorItem(this, item.Name, item);

						r.Order = i++;

						yield return r;
					}
				}
				else
				{
					View.Table.NoteText = "there are no defined brushes".Paren();

					foreach (object item in ResourceFile.EnumrateLocalResources(resourceType))
					{
						object resourceName = ResourceFile.ResourceDictionary.LookupResourceName(item);
						ResourceEditorItem r = new ResourceEditorItem(this, resourceName, item);

						r.Order = i++;

						yield return r;
					}
				}
			}
		}

		/// <summary>
		/// This overload chooses the store from the type selector, while the item overload below
		/// chooses it from the item's own kind, which is what paste uses.
		/// </summary>
		public object FindResource(string name)
		{
			if (View.TypeSelector.SelectedValue == typeof(TablePattern))
				return ResourceFile.TablePatternCollection.FindPattern(name);

			return ResourceFile.ResourceDictionary.LookupResource(name);
		}

		public object FindResource(ResourceEditorItem e)
		{
			if (e.TablePattern != null)
				return ResourceFile.TablePatternCollection.FindPattern((string)e.ResourceName);

			return ResourceFile.ResourceDictionary.LookupResource(e.ResourceName);
		}

		public override bool HasProperties
		{
			get { return true; }
		}

		/// <summary>
		/// Returns the live selection sequence, or null when nothing is selected.
		/// </summary>
		public override object SelectionForProperties
		{
			get
			{
				if (SelectedItems.FirstOrDefault() == null)
					return null;

				return SelectedItems;
			}
		}

		public override void LoadDocumentPropertyPages(PropertiesPane pane)
		{
			InitialLoadDocumentPropertyPages(pane);
		}

		/// <summary>
		/// isStyle is simply !isBrush, so patterns and a null type also count as style here. A
		/// mixed selection disables the pane and shows a note. Example: a style targeting TableCell
		/// adds TableCellStyleBasicDialogPage and enables TextBlockBorderDialogPage through the
		/// isCell term.
		/// </summary>
		public override void LoadSelectionPropertyPages(PropertiesPane pane)
		{
			ResourceEditorItem item = SelectedItems.FirstOrDefault();

			if (item == null)
				return;

			PropertiesPane.PrimaryResourceDictionary  = ResourceFile.ResourceDictionary;
			PropertiesPane.PrimaryFlowDocument        = null;

			pane.PropertyBag = new ResourceEditorPropertyBag(this);

			pane.OperationManager = OperationManager;
			pane.Owner = this;

			object          basetype  = CommonSelectedType;
			System.Type     type      = basetype as System.Type;

			bool isPattern    = type != null && type.Is(typeof(TablePattern));
			bool isBrush      = type != null && type.Is(typeof(System.Windows.Media.Brush));
			bool isStyle      = !isBrush;

			bool isTableRow   = type != null && type.Is(typeof(System.Windows.Documents.TableRow));
			bool isTable      = type != null && type.Is(typeof(System.Windows.Documents.Table));
			bool isCell       = type != null && type.Is(typeof(System.Windows.Documents.TableCell));
			bool isBlock      = type != null && type.Is(typeof(System.Windows.Documents.Block));
			bool isFlow       = type != null && type.Is(typeof(System.Windows.Documents.FlowDocument));
			bool isBorder     = type != null && type.Is(typeof(System.Windows.Controls.Border));
			bool isParagraph  = type != null && type.Is(typeof(System.Windows.Documents.Paragraph));

			TextColorDialogPage.PathList pathlist = TextColorDialogPage.PathList.Standard;

			if (isBorder)
				pathlist = TextColorDialogPage.PathList.BordersAndBackground;

			pane.IsEnabled = basetype != BELRIDOR.FoundationLibrary.MultiplePropertyValue.Default;

			pane.ShowPropertyPageNote = ! pane.IsEnabled;

			if (pane.ShowPropertyPageNote)
				pane.NoteText = "selection contains different types".Paren();

			// More than one selected pattern shows a note instead of pages; a single pattern gets
			// five pages, each given the selected item.
			if (isPattern)
			{
				pane.SelectionHeader = "Table Pattern";

				if (SelectedItems.Count() > 1)
				{
					pane.ShowPropertyPageNote = true;
					pane.NoteText = "selection contains more than one pattern".Paren();
				}
				else
				{
					pane.AddPage<TablePatternBasicDialogPage>();
					pane.GetCachedPage<TablePatternBasicDialogPage>().ResourceEditorItem = item;
					pane.AddPage<TablePatternColumnsDialogPage>();
					pane.GetCachedPage<TablePatternColumnsDialogPage>().ResourceEditorItem = item;
					pane.AddPage<TablePatternBodyColumnsDialogPage>();
					pane.GetCachedPage<TablePatternBodyColumnsDialogPage>().ResourceEditorItem = item;
					pane.AddPage<TablePatternHeaderDialogPage>();
					pane.GetCachedPage<TablePatternHeaderDialogPage>().ResourceEditorItem = item;
					pane.AddPage<TablePatternFooterDialogPage>();
					pane.GetCachedPage<TablePatternFooterDialogPage>().ResourceEditorItem = item;

					AddPropertyPagesForTablePattern(pane);
				}
			}
			else if (isBorder)
			{
				pane.SelectionHeader = "Border Style";

				pane.AddPage<BorderStyleBasicDialogPage>();
				pane.AddPage<TextColorDialogPage>().UsePathList = pathlist;
				pane.AddPage<StyleMarginsAndPaddingDialogPage>();

				AddPropertyPagesForStyle(pane);
			}
			else if (isBrush)
			{
				// Brushes get only a header from this method, no pages.
				pane.SelectionHeader = "Brush";
			}
			else
			{
				pane.SelectionHeader = "Style";

				if (isTable)
					pane.AddPage<TableStyleBasicDialogPage>().IsEnabled = isTable;

				if (isFlow)
					pane.AddPage<DocumentStyleBasicDialogPage>().IsEnabled = isFlow;

				if (isCell)
					pane.AddPage<TableCellStyleBasicDialogPage>().IsEnabled = isCell;

				pane.AddPage<TextFontBasicDialogPage>().IsEnabled = ! isBorder;
				pane.AddPage<TextColorDialogPage>().UsePathList = pathlist;
				pane.AddPage<TextBlockBasicDialogPage>().IsEnabled = isBlock;
				pane.AddPage<TextBlockBorderDialogPage>().IsEnabled = isStyle && !isTableRow && (isBlock || isCell);
				pane.AddPage<ParagraphOutputDialogPage>().IsEnabled = isParagraph;

				AddPropertyPagesForStyle(pane);
			}
		}

		protected virtual void AddPropertyPagesForTablePattern(PropertiesPane pane)
		{
		}

		protected virtual void AddPropertyPagesForStyle(PropertiesPane pane)
		{
		}

		/// <summary>
		/// The resource extension is listed first, then XAML, then the all-files entry.
		/// </summary>
		protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method)
		{
			dlg.AddExtensionList(BELRIDOR.FoundationLibrary.FileExtensions.RalrarexResource.Type, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexResource.DefaultExtension);
			dlg.AddExtensionList(BELRIDOR.FoundationLibrary.FileExtensions.Xaml.Type, BELRIDOR.FoundationLibrary.FileExtensions.Xaml.DefaultExtension);
			dlg.AddAll();
		}

		/// <summary>
		/// SaveInternal runs before writing to the url, mirroring OnOpened where LoadInternal runs
		/// after the file is read.
		/// </summary>
		protected override void SaveToFile(BELRIDOR.FoundationLibrary.IUrl url, SaveMethod method)
		{
			ResourceFile.SaveInternal(false);
			ResourceFile.Save(url);
		}

		/// <summary>
		/// The existing entry under name is captured now, when the change is built, so redo
		/// replaces it and undo restores it. Undo does not restore the previous selection.
		/// </summary>
		internal Change CreateAddChange(object name, object obj)
		{
			System.Action redo;
			System.Action undo;

			if (obj is System.Windows.Media.Brush)
			{
				System.Windows.Media.Brush brush = obj as System.Windows.Media.Brush;
				object old = ResourceFile.ResourceDictionary.LookupResource(name);

				redo = () =>
				{
					if (old != null)
						ResourceFile.ResourceDictionary.Remove(name);

					ResourceFile.ResourceDictionary.Add(name, brush);

					RenewPreviewDictionary();

					Reconfigure();
					SelectedResource = brush;
				};

				undo = () =>
				{
					ResourceFile.ResourceDictionary.Remove(name);

					if (old != null)
						ResourceFile.ResourceDictionary.Add(name, old);

					RenewPreviewDictionary();

					Reconfigure();
				};
			}
			else if (obj is TablePattern)
			{
				TablePattern pattern = obj as TablePattern;
				TablePattern existingPattern = ResourceFile.TablePatternCollection.FindPattern(name.ToString());

				// Each redo regenerates the default structure and removes any pattern already
				// using the name before adding, so a name never appears twice.
				redo = () =>
				{
					pattern.GenerateDefaultStructure();
					pattern.Name = name.ToString();
					ResourceFile.TablePatternCollection.RemovePattern(pattern.Name);
					ResourceFile.TablePatternCollection.Patterns.Add(pattern);

					RenewPreviewDictionary();

					Reconfigure();
					SelectedResource = pattern;
				};

				undo = () =>
				{
					ResourceFile.TablePatternCollection.Patterns.Remove(pattern);

					if (existingPattern != null)
						ResourceFile.TablePatternCollection.Patterns.Add(existingPattern);

					RenewPreviewDictionary();

					Reconfigure();
				};
			}
			else
			{
				System.Windows.Style style = obj as System.Windows.Style;
				object old = ResourceFile.ResourceDictionary.LookupResource(name);

				redo = () =>
				{
					if (old != null)
						ResourceFile.ResourceDictionary.Remove(name);

					ResourceFile.ResourceDictionary.Add(name, style);

					RenewPreviewDictionary();

					Reconfigure();
					SelectedResource = style;
				};

				undo = () =>
				{
					ResourceFile.ResourceDictionary.Remove(name);

					if (old != null)
						ResourceFile.ResourceDictionary.Add(name, old);

					RenewPreviewDictionary();

					Reconfigure();
				};
			}

			return new ActionChange(redo, undo);
		}

		public void RenewPreviewDictionary()
		{
			PreviewDictionary = ResourceFile.ResourceDictionary.Clone();
		}

		/// <summary>
		/// The cast fails if XmlFile holds anything other than the XamlResourceFile that
		/// CreateXmlFile creates.
		/// </summary>
		public XamlResourceFile ResourceFile
		{
			get { return (XamlResourceFile)XmlFile; }
		}
	}
}
