/*
 * Defines the Button page of a dialog: a DialogPage specialised to ButtonBasicPageContent that
 * sets its title and operations flag, then initializes. Every override, from command handling to
 * input validation, forwards to the base DialogPage and returns its result unchanged, so all
 * behaviour comes from the base class.
 */
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    #region Dialog Page: Button
    public class ButtonBasicDialogPage : DialogPage<ButtonBasicPageContent>  
    {
        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        /// <summary>
        /// Title and EnableOperations are assigned before InitializeComponent is called, so both
        /// values are already in place while initialization runs.
        /// </summary>
        public ButtonBasicDialogPage() 
        {
            Title = "Button";
            EnableOperations = true;
            InitializeComponent(); 
        }

        override protected void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        override protected void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
        }

        override protected bool OnSelectedItemChanged(object c)
        {
            return base.OnSelectedItemChanged(c);
        }

        override protected bool OnTextChanged(object c)
        {
            return base.OnTextChanged(c);
        }
        
        override protected void OnPreviewKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
        }
        
        public override bool AcceptInput()
        {
            return base.AcceptInput();
        }

        public override bool ValidateInput()
        {
            return base.ValidateInput();
        }
    }
    #endregion
}
