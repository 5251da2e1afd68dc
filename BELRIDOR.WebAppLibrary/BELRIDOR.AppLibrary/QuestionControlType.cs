/*
 * Picks the input control a question uses, including matrix variants.
 */
namespace BELRIDOR.AppLibrary
{
	public enum QuestionControlType
	{
		RadioButton=0,
		Checkbox=1,
		TextBox=2,
		ListBox=3,
		ComboBox=4,
		MatrixRadioButton=5,
		MatrixCheckbox=6
	}
}
