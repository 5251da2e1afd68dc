using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Dialog page for choosing the table pattern, from either the defined or the used table patterns.
    /// </summary>
    public class TablePatternSelectorDialogPage : DialogPage<TablePatternSelectorPageContent>
    {
        /// <summary>
        /// A quick reference pointer to the tablepatternlistdatagridview beast in the Dialog content
        /// </summary>
        public TablePatternListDataGridView PatternTable { get; internal set; }

        /// <summary>
        /// Creates a new TablePatternSelectorDialog object
        /// </summary>
        public TablePatternSelectorDialogPage ()
        {
            this.Title = "Pattern";
            this.EnableOperations = true;
            this.InitializeComponent ();
        }

        /// <summary>
        /// Initializes the controls in this dialog
        /// </summary>
        protected override void InitializeComponent1 ()
        {
            base.InitializeComponent1 ();
            // Defined patterns are listed first, then used patterns.
            ExtensionMethods_ComboBox.AddComboBoxItem (Content.registry_first_StyleList, "Defined Table Patterns" ,TablePatternList.Defined);
            ExtensionMethods_ComboBox.AddComboBoxItem (Content.registry_first_StyleList, "Used Table Patterns", TablePatternList.Used);

            PatternTable = new TablePatternListDataGridView ();
            Content._mBody.Children.Add (PatternTable);
        }

        /// <summary>
        /// Load all settings into the controls from the properybag. Override this method and put calls here to get your dialog to be
        /// stateful. (i.e. to run the same as last time you opened it)
        /// </summary>
        protected override void InitialLoadFromBag ()
        {
            // Reloads the table when a refresh is flagged or no list has been loaded yet, by
            // replaying the style list's selection change.
            if (NeedsRefresh || !PatternTable.LoadedList.HasValue) {
                OnSelectedItemChanged (Content.registry_first_StyleList);
            }

            // The selection is restored from the bag; anything other than a TablePattern,
            // including null, clears it.
            object tablePattern = PropertyBag ["TablePattern"];
            if (tablePattern is TablePattern) {
                PatternTable.SelectedTablePattern = (tablePattern as TablePattern);
            }
            else {
                PatternTable.SelectedTablePattern= null;
            }

            // The base runs last, after the table is loaded and its selection is set.
            base.InitialLoadFromBag ();
        }

        /// <summary>
        /// Whenever an item is selected, this event muxes the activity based on which control it was.
        /// </summary>
        /// <param name="c">The control/command from which the selection event originated</param>
        /// <returns>True if any further checking is to be performed, false otherwise</returns>
        protected override bool OnSelectedItemChanged (object c)
        {
            if (c == Content.registry_first_StyleList) {
                // Only a rich text editor owner supplies a document; with any other owner the
                // table keeps its previous TextDocument.
                if (Owner is RichTextEditor) {
                    PatternTable.TextDocument = (Owner as RichTextEditor).TextBox.Document;
                }
                // WithinLoading is a counter raised before the load and lowered in finally. It
                // stays balanced if LoadTable throws, and nested loads stay marked until the
                // outermost one ends.
                try {
                    WithinLoading++;
                    PatternTable.LoadTable (Content.registry_first_StyleList.GetControlValue<TablePatternList> (TablePatternList.Defined));
                }
                finally {
                    WithinLoading--;
                }
                return true;
            }

            // Picking a pattern in the table applies it at once through RunOperation, without
            // waiting for OK.
            if (c == PatternTable.Table) {
                RunOperation ("TablePattern", PatternTable.SelectedValue);
                return true;
            }

            return base.OnSelectedItemChanged (c);
        }

        /// <summary>
        /// Whenever an text input to a control changes for any reason (user input, or programmatic), this method gets invoked with the
        /// control causing this event
        /// </summary>
        /// <param name="c">The control causing the input change</param>
        /// <returns>True if further checking</returns>
        protected override bool OnTextChanged (object c)
        {
            return base.OnTextChanged (c);
        }

        /// <summary>
        /// Hook that gets called for each key
        /// </summary>
        /// <param name="e">Key Event Arguments</param>
        protected override void OnPreviewKeyUp (KeyEventArgs e)
        {
            base.OnPreviewKeyUp (e);
        }

        /// <summary>
        /// Called only if the user clicks the 'OK' button, ensuring that the settings will be saved only if the user really wanted to do that. 
        /// </summary>
        public override bool AcceptInput ()
        {
            return base.AcceptInput ();
        }

        /// <summary>
        /// Called before the AcceptInput method once the user has hit the OK button. Put code here that might be needed to check for validity.
        /// Return false if your dialog runs into problems and the settings can not be accepted.
        /// </summary>
        public override bool ValidateInput ()
        {
            return base.ValidateInput ();
        }

        /// <summary>
        /// Called as the base command handler for this dialog tree
        /// </summary>
        /// <param name="cc">Command Context Object</param>
        /// <returns>True if this command was interpreted, false if some other handler hould process this command.</returns>
        public override bool OnCommand (CommandContext cc)
        {
            if (cc.IsItemCommand ("Reset")) {
                return OnResetCommand (cc);
            }

            return base.OnCommand (cc);
        }

        /// <summary>
        /// Implementation of the Reset button. This button is to remove any link that the highlighted text might have had to a table pattern
        /// </summary>
        protected bool OnResetCommand (CommandContext cc)
        {
            if (cc.InUpdate) {
                // Reset is enabled only while a pattern is selected in the table.
                cc.IsEnabled = (PatternTable.SelectedItem != null);
                return true;
            }

            UM.Format ("Resetting the pattern will just remove the link to the Table Pattern. All cells will look the same after the operation");
            // A null pattern is applied only when ConfirmOKCancel returns true; otherwise nothing
            // changes.
            if (UM.ConfirmOKCancel ()) {
                RunOperation ("TablePattern", null);
            }

            return true;
        }
    }
}
