namespace BELRIDOR.AppLibrary
{
    /// <summary>This object contains the submenu and commands associated with Format</summary>
	public class MenuFormatCommand : MenuCommand
	{
		//****** Constructor ******
		/// <summary>Default constructor - just call base</summary>
		public MenuFormatCommand()
		{
			// The submenu entries are added in InitializeComponent in menu order, with separators
			// between the groups.
			Text = "Format";
		}

		//******** Event Handler methods *****
		/// <summary>Override the InitializeComponent</summary>
		protected override void InitializeComponent()
		{ 
			//**** The Submenu *******
			new FormatToggleBoldCommand()
				.AddTo(this);
			new FormatToggleItalicCommand()
				.AddTo(this);
			new FormatToggleUnderlineCommand()
				.AddTo(this);
			AddSeparator(this);
			new FormatToggleSuperscriptCommand()
				.AddTo(this);
			new FormatToggleSubscriptCommand()
				.AddTo(this);
			AddSeparator(this);
			new FormatClearCommand()
				.AddTo(this);
		}
	}

}
