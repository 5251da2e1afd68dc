/*
 * Lists the control kinds a command can show, numbered from zero.
 */
namespace BELRIDOR.AppLibrary
{
	public enum CommandControlType
	{
		Button=0,
		ComboBox=1,
		Label=2,
		LabeledComboBox=3,
		Progress=4
	}
}
