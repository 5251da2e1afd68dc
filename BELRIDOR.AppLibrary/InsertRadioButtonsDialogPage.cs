using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Dialog Page For handling InsertRadioButtons request
	/// </summary>
	public class InsertRadioButtonsDialogPage : DialogPage<InsertRadioButtonsPageContent>
	{
        /// <summary>
        /// Filled by AcceptInput for the caller to insert; stays null until the dialog is accepted.
        /// </summary>
        public List<Block> NewBlocks { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public InsertRadioButtonsDialogPage ()
		{
			this.EnableScrollViewer=false;
			this.StartupSize=new System.Windows.Size(400,500);
			this.Title="Insert Control Set";
			this.DialogTitle=this.Title;

			this.InitializeComponent();
		}
		
		/// <summary>
		/// Initialize Controls
		/// </summary>
		protected override void InitializeComponent1(){ base.InitializeComponent1 (); }

		/// <summary>
		/// Debug means of getting the controls ready without running the entire flow
		/// </summary>
		public override void LoadFromBackend() { base.LoadFromBackend(); }

        /// <summary>
        /// Load the controls from the property bag
		/// Called before the controls will be displayed, AFTER InitializeComponent. The controls are available in 
		/// Content.control... etc.
        /// </summary>
        protected override void LoadSettings1() { base.LoadSettings1 (); }
		protected override void SaveSettings1() { base.SaveSettings1 (); }

        /// <summary>
        /// Event Handling of text box changes
        /// </summary>
		protected override bool OnTextChanged (object c)
		{
			// Handled here, so the base handler never runs for this text box.
			if (c==Content.registry_Text) { Content.registry_Text.GetControlString (); return true; }
			return base.OnTextChanged (c);
		}

		/// <summary>
		/// Updates the enable state of the group name control
		/// </summary>
		protected override void OnInputChanged(object c)
		{
			base.OnInputChanged(c);
			// Runs after the base handler, so the group name box is enabled only while the radio
			// option is checked.
			Content.registry_GroupName.IsEnabled=Content._mRadio.IsChecked.IsTrue();
		}

		/// <summary>
		/// Called last after ok is clicked to gather inputs
		/// </summary>
		public override bool AcceptInput()
		{
            NewBlocks = new List<Block>();

            // Radio buttons are the default; the check box option overrides them.
            Type t = typeof(RadioButton);
            if (Content._mCheck.IsChecked.IsTrue()) t = typeof(CheckBox);

			// Get GroupName
			string groupName = Content.registry_GroupName.GetControlString();

			// Generate from text box
			string text = Content.registry_Text.GetControlString();
            // One control is generated per line of the text box.
            StringList list = new StringList(text,StringParseMethod.Newlines);

            ControlListFactory factory = new ControlListFactory();
            factory.GroupName = groupName;
            factory.Items = list;
            factory.ControlType = t;
            // NewBlocks is set before base acceptance runs, so it holds the generated blocks even
            // if the base returns false.
            NewBlocks = factory.Generate();

			return base.AcceptInput();
		}

		/// <summary>
		/// Validate the input before accepting.
		/// </summary>
		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}

		/// <summary>
		/// Common Command Handler
		/// </summary>
		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
	}
}
