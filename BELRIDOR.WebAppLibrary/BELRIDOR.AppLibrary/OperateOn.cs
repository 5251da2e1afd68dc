/*
 * Names the document scope an edit applies to, ending with Nothing.
 */
namespace BELRIDOR.AppLibrary
{
	public enum OperateOn
	{
		Text=0,
		Document=1,
		Element=2,
		Paragraph=3,
		ListItem=4,
		List=5,
		TableCell=6,
		TableRow=7,
		TableRowGroup=8,
		TableColumn=9,
		Table=10,
		Nothing=11,
	}
}
