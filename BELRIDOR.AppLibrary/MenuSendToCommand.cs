namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Command for sending a file to a target.
	/// </summary>
	public class MenuSendToCommand : MenuCommand
	{
		/// <summary>
		/// Creates a new instance of a MenuSendToCommand.
		/// </summary>
		public MenuSendToCommand()
		{
			Text = "Send To";
			DefaultIsEnabled = false;
			EnableDropDownIcon = true;
		}
		
		/// <summary>
		/// Fills the drop-down with a single FileSendToCommand attached to this menu's ItemsControl
		/// and Owner.
		/// </summary>
		protected override void InitializeComponent()
		{
			new FileSendToCommand().AddTo(ItemsControl, Owner);
		}
	}
}
