/*
 * Chooses how find text is read: literal, regular expression or wildcards.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum FindOption
	{
		Text=0,
		RegularExpression=1,
		Wildcards=2
	}
}
