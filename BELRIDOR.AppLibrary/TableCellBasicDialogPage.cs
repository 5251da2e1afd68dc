using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog page for the basic settings of a table cell.
	/// </summary>

	public class TableCellBasicDialogPage : DialogPage<TableCellBasicPageContent>
	{
        /// <summary>
        /// Called as the base command handler for this dialog tree
        /// </summary>
        /// <param name="cc">Command Context Object</param>
        /// <returns>True if this command was interpreted, false if some other handler hould process this command.</returns>
        public override bool OnCommand (CommandContext cc)
        {
            // Only "Borders" is handled here. Every other command falls through to the base
            // handler, which also sees commands this page does not know.
            if (cc.IsItemCommand ("Borders")) {
                return OnBordersCommand (cc);
            }

            return base.OnCommand (cc);
        }

        /// <summary>
        /// Processes the "Borders" command by running the TextBlockBorderDialogPage
        /// </summary>
        protected bool OnBordersCommand (CommandContext cc)
        {
            // During the update pass the command is only reported as enabled. The border page
            // opens only when the command is actually executed.
            if(cc.InUpdate) 
            {
                cc.IsEnabled=true; return true;
            }

            // Runs the border and padding page as an extension of this dialog.
            RunExtensionPage<TextBlockBorderDialogPage> ();
            return true;
        }

		public TableCellBasicDialogPage()
		{
			this.Title = "Cell";
			this.EnableOperations = true;
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes the controls in this dialog
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1 ();
            // The first flag adds an as-is entry and the second is off, so no default entry is
            // offered. The table pattern page passes true for both.
            Content.sync_TextAlignment.ItemsSource = new TextAlignmentUIValueCollection (true, false);
        }

		/// <summary>
		/// Load all settings into the controls from the properybag. Override this method and put calls here to get your dialog to be
		/// stateful. (i.e. to run the same as last time you opened it)
		/// </summary>
		protected override void InitialLoadFromBag()
		{
			// Nothing is loaded beyond the base; this page keeps no state of its own between
			// openings.
			base.InitialLoadFromBag ();
		}

		/// <summary>
		/// Whenever an item is selected, this event muxes the activity based on which control it was.
		/// </summary>
		/// <param name="c">The control/command from which the selection event originated</param>
		/// <returns>True if any further checking is to be performed, false otherwise</returns>
		protected override bool OnSelectedItemChanged (object c)
		{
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
		protected override void OnPreviewKeyUp(KeyEventArgs e)
		{
			base.OnPreviewKeyUp(e);
		}

		/// <summary>
		/// Called only if the user clicks the 'OK' button, ensuring that the settings will be saved only if the user really wanted to do that. 
		/// </summary>
		public override bool AcceptInput()
		{
			return base.AcceptInput();
		}

		/// <summary>
		/// Called before the AcceptInput method once the user has hit the OK button. Put code here that might be needed to check for validity.
		/// Return false if your dialog runs into problems and the settings can not be accepted.
		/// </summary>
		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}
	}
}
