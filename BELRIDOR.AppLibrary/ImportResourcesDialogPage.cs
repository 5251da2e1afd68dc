/*
 * Lets the user choose a resource or XAML file, either through a file dialog or from a list of
 * system resources, and previews its contents in a read-only ResourceEditor held in ImportView.
 * The selected entries are imported into the ResourceEditor found above Caller. Selection in the
 * preview drives the name field and the OK button. ValidateInput checks for names the target
 * already holds, and AcceptInput then adds each selected resource as a change in one Operation.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
    {
    public class ImportResourcesDialogPage : DialogPage<ImportResourcesPageContent>
        {
       
        /// <summary>
        /// Routes the Browse and PickSystem item commands to their handlers; any other command goes
        /// to the base page.
        /// </summary>
        public override bool OnCommand(CommandContext cc)
            {
            if (cc.IsItemCommand("Browse"))
                {
                return OnBrowseCommand(cc);
                }
            else if (cc.IsItemCommand("PickSystem"))
                {
                return OnPickSystemCommand(cc);
                }
            else
                {
                return base.OnCommand(cc);
                }
            }

        protected bool OnBrowseCommand(CommandContext cc)
            {
            // An InUpdate call only reports the command as enabled and returns; the file dialog is
            // shown only on a call without InUpdate.
            if (cc.InUpdate)
                {
                cc.IsEnabled = true;
                return true;
                }

            using (CustomOpenFileDialog ofd = new CustomOpenFileDialog("BrowseResources"))
                {
                ofd.AddExtensionList(FileExtensions.RalrarexResource.Type, FileExtensions.RalrarexResource.Extensions);
                ofd.AddExtensionList(FileExtensions.Xaml.Type, FileExtensions.Xaml.Extensions);

                bool? result = ofd.Run(this);

                // Only a true result acts: the chosen path goes into the file field and the same
                // file is opened in the ImportView preview, while a cancel leaves both as they
                // were.
                if (result.IsTrue())
                    {
                    IUrl fp = ofd.SelectedFile;
                    Content._mFile.SetControlValue(fp.ToFileSystemPath());
                    ImportView.OpenFile(fp, false);
                    }
                }
            

            return true;
            }
        
        protected bool OnPickSystemCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = true;
                return true;
                }

            GenericDialog<SelectSystemResourcesDialogPage> td = new GenericDialog<SelectSystemResourcesDialogPage>();
            bool? result = td.Run(this);
            // The picked entry is read from the list's SelectedValue as an IUrl and then takes the
            // same steps as a browsed file.
            if (result.IsTrue())
                {
                var fp = td.Page.Content._mList.SelectedValue as IUrl;

                Content._mFile.SetControlValue(fp.ToFileSystemPath());
                ImportView.OpenFile(fp, false);
                }

            return true;
            }

        /// <summary>
        /// Target of the import: the ResourceEditor found at or above Caller in the visual tree,
        /// separate from the preview editor in ImportView.
        /// </summary>
        public ResourceEditor ResourceEditor
            {
            get
                {
                return Caller.FindVisualAncestorOrSelf<ResourceEditor>();
                }
            }

        public ResourceEditor ImportView
            {
            get;
            set;
            }

        public ImportResourcesDialogPage()
            {            
            EnableScrollViewer = false;

            StartupSize = new Size(884, 623);

            Title = "Import Resources and Styles";

            InitializeComponent();
            }

        protected override void InitializeComponent1()
            {
            base.InitializeComponent1();

            // ImportView's flags are set before its InitializeComponent, and the SelectionChanged
            // handler is attached only after that call, once ListView.Table is reached.
            ImportView = new ResourceEditor();
            ImportView.IsReadOnly = true;
            ImportView.EnableToolBar = false;

            ImportView.EnableSafeOpen = true;
            ImportView.InitializeComponent();
            ImportView.ListView.Table.SelectionChanged += ListView_SelectionChanged;

            Content._mBody.Children.Add(ImportView);
            }

        void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
            CheckSelection();
            }

        /// <summary>
        /// With exactly one row selected, the name field is enabled and prefilled with that row's
        /// ProperResourceName so it can be edited; with none or several it is disabled and emptied,
        /// because each item then keeps its own ResourceName.
        /// </summary>
        protected void CheckSelection()
            {
            if (ImportView.ListView.Table.SelectedItems.Count == 1)
                {
                Content._mName.IsEnabled = true;
                Content._mName.Text = ImportView.ListView.SelectedItem.ProperResourceName;
                }
            else
                {
                Content._mName.IsEnabled = false;
                Content._mName.Text = "";
                }
            }

        protected override void CheckRefreshStatus()
            {
            // OK is enabled only while the preview table has a selected item; with none, the name
            // field is disabled too.
            Dialog.OkButton.IsEnabled = ImportView.ListView.Table.SelectedItem != null;
            if (ImportView.ListView.Table.SelectedItem == null)
                {
                Content._mName.IsEnabled = false;
                }
            }

        protected override void LoadSettings1()
            {
            base.LoadSettings1();
            }

        protected override void InitialLoadFromBag()
            {
            base.InitialLoadFromBag();
            // Brings the name field in line with whatever selection exists when the page first
            // loads.
            CheckSelection();
            }

        public override bool AcceptInput()
            {
            bool ok = base.AcceptInput();
            if (!ok)
                {
                return false;
                }

            Operation op = ResourceEditor.BeginOperation("Import Resources");
            string name = Content._mName.GetControlString();
            // One selected row is added under the name typed in the name field; several rows are
            // each added under their own ResourceName, so three rows give three add changes in the
            // one operation run by TryRunWithUI.
            if(ImportView.ListView.Table.SelectedItems.Count == 1)
                {
                var c = ResourceEditor.CreateAddChange(name, ImportView.ListView.SelectedItem.Resource);
                op.AddChange(c);
                }
            else
                {
                foreach(var item in ImportView.ListView.SelectedItems)
                    {
                    var c = ResourceEditor.CreateAddChange(item.ResourceName, item.Resource);
                    op.AddChange(c);
                    }
                }
            op.TryRunWithUI();

            return true;
            }

        public override bool ValidateInput()
            {
            string name;
            bool? result;
            // For a single selection the typed name must be non-empty, and if FindResource finds
            // it in the target, ConfirmYesNo must return true for validation to pass.
            if (ImportView.ListView.Table.SelectedItems.Count == 1)
                {
                name = Content._mName.GetControlString();
                if (!ValidateNonEmpty(Content._mName))
                    {
                    return false;
                    }
                if (ResourceEditor.FindResource(name) != null)
                    {
                    UM.Format("The name {0} is already in use.\n\nDo you want to redefine it?",
                        name.Quote());
                    result = UM.ConfirmYesNo();
                    if (!result.IsTrue())
                        {
                        return false;
                        }
                    return true;
                    }
                }
            else
                {
                // With several rows, each ResourceName is looked up in the target; at the first
                // one found, the ConfirmYesNo answer decides the result, false on anything but
                // true.
                foreach (var item in ImportView.ListView.SelectedItems)
                    {
                    if(ResourceEditor.FindResource(item.ResourceName) != null)
                        {
                        UM.Format("The name {0} is already in use.\n\nDo you want to redefine it?",
                            item.ResourceName.ToString().Quote());
                        result = UM.ConfirmYesNo();
                        if (!result.IsTrue())
                            {
                            return false;
                            }
                        return true;
                        }
                    }
                }
            return base.ValidateInput();
            }
        }
    }
