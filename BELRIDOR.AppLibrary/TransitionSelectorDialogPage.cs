/*
 * Lets the user pick a transition from a table, where a combo box chooses between the defined and
 * the used transitions. InitializeComponent1 creates the combo items and the table.
 * InitialLoadFromBag fills the table if nothing is loaded yet and preselects the bag's
 * "Transition" entry. Choosing a table row runs the "Transition" operation with the selected
 * value, while the Reset command runs it with null.
 */
namespace BELRIDOR.AppLibrary
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Input;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Resources;
    using System.Windows.Media.TextFormatting;
    using System.ServiceModel;
    using System.Windows.Interop;
    using System.Data.Linq.Mapping;
    using System.Data.Linq;
    using System.Security.Cryptography;
    using System.Windows.Threading;
    using System.Xml.Serialization;

    // ***************************************************************************** //
    /// <summary>
    /// Dialog for selecting Transitions
    /// </summary>

    public class TransitionSelectorDialogPage : DialogPage<TransitionSelectorPageContent>
    {
        // ***************************************************************************** //
        /// <summary>
        /// Command executor
        /// </summary>
        /// implements DialogPage.OnCommand
        /// <param name="cc">CommandContext enclosing command to check an execute</param>
        /// <returns>bool telling whether command is recognized</returns>
        public override bool OnCommand(CommandContext cc)
        {
            // Only "Reset" is handled here, and every other command is passed to the base page.
            if (cc.IsItemCommand("Reset"))
                return OnResetCommand(cc);
            else 
                return base.OnCommand(cc);

        }

        // ***************************************************************************** //
        /// <summary>
        /// Handling of Reset command
        /// </summary>
        /// <param name="cc">CommandContext to check and execute</param>
        /// <returns>bool telling whether command could be recognized</returns>
        protected bool OnResetCommand(CommandContext cc)
        {
            // During the update pass the command is only enabled or disabled, never executed, so
            // Reset is available only while a transition is selected; both paths return true so
            // the command counts as recognized.
            if (cc.InUpdate)
            {
                cc.IsEnabled = TransitionTable.SelectedTransition != null ;
                return true;
            }
            // The operation receives null as its value, unlike a table selection, which passes the
            // selected transition.
            RunOperation("Transition", null);
            return true;
        }

        /// <summary>
        /// Assigned in InitializeComponent1, so it is null until that has run, and OnResetCommand
        /// and InitialLoadFromBag depend on it.
        /// </summary>
        public TransitionListDataGridView TransitionTable
        {
            get;
            internal set;
        }
 
        // ***************************************************************************** //
        /// <summary>
        /// Constructor - define size and layout of the page
        /// </summary>

        public TransitionSelectorDialogPage()
        {
            StartupSize = new Size(382, 544);
            Title = "Transition";
            // parameters of operation to be executed
            EnableOperations = true;

            InitializeComponent();

            
        }

        protected override void InitializeComponent1()
        {
             base.InitializeComponent1();
             // define list of Transitions
             ExtensionMethods_ComboBox.AddComboBoxItem(Content.registry_first_TransitionList, "Defined Transitions", TransitionList.Defined);
             
             // The TransitionList value stored with each item is what OnSelectedItemChanged later
             // reads to decide which list to load.
             ExtensionMethods_ComboBox.AddComboBoxItem(Content.registry_first_TransitionList, "Used Transitions", TransitionList.Used);

             // The table is created here and placed in the page body, so the rest of the page can
             // use TransitionTable afterwards.
             TransitionTable = new TransitionListDataGridView();
             Content._mBody.Children.Add(TransitionTable);
             
       }

        protected override void InitialLoadFromBag()
        {
            // The list is loaded only when none is loaded yet, so a list already in the table is
            // kept.
            if (TransitionTable.LoadedList == null)
                OnSelectedItemChanged(Content.registry_first_TransitionList);

            // Any bag value that is not an AnimationFactory leaves the table with no selection.
            var t = PropertyBag["Transition"];
            if (t is AnimationFactory)
                TransitionTable.SelectedTransition = t as AnimationFactory;
            else
                TransitionTable.SelectedTransition = null;

 	        base.InitialLoadFromBag();
        }

        protected override bool OnSelectedItemChanged(object c)
        {
            if (c == Content.registry_first_TransitionList)
            {
                // The owner's document is handed to the table only for a RichTextEditor owner;
                // otherwise TextDocument keeps whatever it already held.
                if (Owner is RichTextEditor)
                    TransitionTable.TextDocument = (Owner as RichTextEditor).TextBox.Document;

                try
                {
                    // The counter is raised for the load and lowered in finally, so an exception
                    // from LoadTable cannot leave it raised; being a counter, nested loads also
                    // balance.
                    WithinLoading++;
                    // TransitionList.Defined is passed as the fallback argument when the combo's
                    // value is read.
                    TransitionTable.LoadTable(Content.registry_first_TransitionList.GetControlValue<TransitionList>(TransitionList.Defined));
                }
                finally
                {
                    WithinLoading--;
                }
                return true;
            }
            else if (c == TransitionTable.Table)
            {
                // Each selection change in the table is applied at once through the operation.
                RunOperation("Transition", TransitionTable.SelectedValue);
                return true;
            }
            else
                return base.OnSelectedItemChanged(c);
        }

        /// <summary>
        /// These overrides add no behaviour of their own and only call the base implementation.
        /// </summary>
        protected override bool OnTextChanged(object c)
        {
            return base.OnTextChanged(c);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
        }       

        public override bool AcceptInput()
        {
            return base.AcceptInput();
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }

    }
}
