/*
 * Picks the input control used in each cell of a matrix.
 */
namespace BELRIDOR.AppLibrary
{
	public enum MatrixControlType
	{
		RadioButton=0,
		Checkbox=1,
		TextBox=2
	}
}
