/*
 * A MenuCommand subclass whose constructor only sets its caption text.
 */
using FoundationLibrary;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class MenuEditCommand : MenuCommand
    {
        public MenuEditCommand() : base()
        {
            Text = "Edit";
        }
    }
}
