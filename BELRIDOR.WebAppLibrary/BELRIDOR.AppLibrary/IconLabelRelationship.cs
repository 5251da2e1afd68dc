/*
 * Chooses whether a control shows its icon, label or both.
 */
namespace BELRIDOR.AppLibrary
{
	public enum IconLabelRelationship
	{
		IconAndLabel=0,
		Icon=1,
		Label=2,
	}
}
