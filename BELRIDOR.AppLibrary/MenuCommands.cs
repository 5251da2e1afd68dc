using System.Runtime.InteropServices;
using BELRIDOR.FoundationLibrary;
using System.ComponentModel;

namespace BELRIDOR.AppLibrary
{
    /// <summary>This class wraps a command targetted at the menu subsystem</summary>
    [ComVisible(true),ClassInterface(ClassInterfaceType.AutoDual)]
    [ToolboxItem(false)]
    public class MenuCommand:Command
    {
        /// <summary>Set the default to enabled if no override in the derived classes</summary>
        public MenuCommand()
        {
            // Menus are enabled by default. Both constructors must set this, because neither one
            // calls the other.
            DefaultIsEnabled = true;
        }

        /// <summary>Set the default arg</summary>
        public MenuCommand(object a):base(a)
        {
            DefaultIsEnabled = true;
        }
    }
}
