/*
 * Defines a non-checkable command labelled Login, with Logout as its checked-state text.
 */
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    // LoginCommand
    public class LoginCommand : Command
    {
        public LoginCommand()
        {
            Text = "Login";
            CheckedText = "Logout";
            IsCheckable = false;
        }
    }
}
