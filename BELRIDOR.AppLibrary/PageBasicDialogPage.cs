using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog page for the basic look of a page.
	/// </summary>

	public class PageBasicDialogPage : DialogPage<PageBasicPageContent>
	{
        /// <summary>
        /// Processes the Colors command
        /// </summary>
        protected bool OnColorsCommand (CommandContext cc)
        {
            // During the update pass Colors is always enabled.
            if(cc.InUpdate) 
            {
                cc.IsEnabled=true; return true;
            }

            // The color page is built and sized here before it runs, while Font and Transition are
            // run by type with no extra setup.
            var d = new TextColorDialogPage ();
            d.InitializeComponent ();
            d.StartupSize = new System.Windows.Size (400, 400);
            RunExtensionPage (d);
            return true;
        }

        /// <summary>
        /// Processes the Font command by running the TextFontBasicDialogPage
        /// </summary>
        protected bool OnFontCommand (CommandContext cc)
        {
            // During the update pass Font is always enabled.
            if (cc.InUpdate) {
                cc.IsEnabled = true; 
                return true;
            }

            RunExtensionPage<TextFontBasicDialogPage> ();
            return true;
        }

        /// <summary>
        /// Process the "Transition" command
        /// </summary>
        protected bool OnTransitionCommand (CommandContext cc)
        {
            // During the update pass Transition is always enabled.
            if (cc.InUpdate) { 
                cc.IsEnabled=true; 
                return true; 
            }

            RunExtensionPage<TransitionSelectorDialogPage> ();
            return true;
        }

        /// <summary>
        /// Called as the base command handler for this dialog tree
        /// </summary>
        /// <param name="cc">Command Context Object</param>
        /// <returns>True if this command was interpreted, false if some other handler hould process this command.</returns>
        public override bool OnCommand (CommandContext cc)
        {
            // Each item command name goes to its own handler; any other command falls through to
            // the base handler.
            if (cc.IsItemCommand ("Colors")) {
                return OnColorsCommand (cc);
            }

            if (cc.IsItemCommand ("Font")) { 
                return OnFontCommand (cc); 
            }

            if (cc.IsItemCommand ("Transition")) {
                return OnTransitionCommand (cc);
            }

            return base.OnCommand (cc);
        }

		public PageBasicDialogPage()
		{
			this.Title = "Look";
			this.EnableOperations = true;
            this.StartupSize = new System.Windows.Size (440, 652);

			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes the controls in this dialog
		/// </summary>
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1 ();
		}

		/// <summary>
		/// Load all settings into the controls from the properybag. Override this method and put calls here to get your dialog to be
		/// stateful. (i.e. to run the same as last time you opened it)
		/// </summary>
		protected override void InitialLoadFromBag()
		{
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
