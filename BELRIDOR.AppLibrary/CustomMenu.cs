/*
 * A Menu subclass whose constructor calls a virtual, empty InitializeComponent, so a derived
 * override runs before the derived constructor body does.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.CodeDom.Compiler;

namespace BELRIDOR.AppLibrary
{
    public class CustomMenu : Menu
    {
        public CustomMenu()
        {
            InitializeComponent();
        }

        protected virtual void InitializeComponent()
        {
            
        }

         public override void OnApplyTemplate()
         {
             base.OnApplyTemplate();


         }

    }
}
