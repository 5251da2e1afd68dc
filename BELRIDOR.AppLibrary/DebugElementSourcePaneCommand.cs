/*
 * Defines a checkable debug command about which updates server to use, with separate label text
 * for its unchecked and checked states.
 */
using gfd = BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;

namespace BELRIDOR.AppLibrary
{
    public class DebugToggleUpdatesServerCommand : Command
    {
        #region Create
        public DebugToggleUpdatesServerCommand()
        {
            IsCheckable = true;
            Text = "Use the Primary Updates Server";
            CheckedText = "Use the Local Updates Server";
        }
        #endregion
    }
}
