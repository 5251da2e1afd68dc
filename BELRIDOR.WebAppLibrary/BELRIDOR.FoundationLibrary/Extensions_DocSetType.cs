/*
 * Extension methods on DocSetType. ToUIString gives a lowercase display name and falls back to
 * "content" for any value without its own case. IsMobile is true for four mobile variants,
 * including the emulator. The two switches are independent, so a mobile type can still get the
 * generic display name.
 */
namespace BELRIDOR.FoundationLibrary
{
    //-----------------------------------------------------------------------------------------
    #region Extension Methods

    //.............................................................
    public static class Extensions_DocSetType
    {
        public static string ToUIString(this DocSetType self)
        {
            switch (self)
            {
                case DocSetType.Ballot:
                    return "ballot";
                case DocSetType.Quiz:
                    return "quiz";
                case DocSetType.Survey:
                    return "survey";
				case DocSetType.Survey4Mobile:
					return "survey 4 mobile";
                case DocSetType.Help:
                    return "help system";
                case DocSetType.DocSet:
                    return "doc set";
                case DocSetType.Help4Mobile:
                    return "help system 4 mobile";
                case DocSetType.DocSet4Mobile:
                    return "doc set 4 mobile";
                case DocSetType.Slideshow:
                    return "slideshow";
                // Catches every unlisted value. For example, DocSet4MobileEmulator has no case
                // here, so it shows as "content" even though IsMobile treats it as mobile.
                default:
                    return "content";
            }
        }

        public static bool IsMobile(this DocSetType self)
        {
            switch (self)
            {
                case DocSetType.Survey4Mobile:
                case DocSetType.Help4Mobile:
                case DocSetType.DocSet4Mobile:
                // The emulator counts as mobile, like the real mobile variants.
                case DocSetType.DocSet4MobileEmulator:
                    return true;
                default:
                    return false;
            }
        }
    }
    #endregion //Extension Methods
    //-----------------------------------------------------------------------------------------

}
