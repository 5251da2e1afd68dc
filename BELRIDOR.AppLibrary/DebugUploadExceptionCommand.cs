/*
 * Declares a debug command with no behaviour of its own, whose caption names
 * GlobalVariables.Company and is passed through Ellipses.
 */
using System;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public class DebugUploadExceptionCommand : Command
    {
        public DebugUploadExceptionCommand()
            : base()
        {
            Text = "Upload Exception to {0}".Fmt(GlobalVariables.Company).Ellipses();
        }
    }
}
