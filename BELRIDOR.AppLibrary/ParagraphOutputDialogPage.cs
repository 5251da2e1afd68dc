/*
 * Defines a dialog page titled Output that turns on EnableOperations and builds its content.
 * Loading, selection and text changes, key handling, validation and acceptance are left to the
 * DialogPage base through overrides that only forward. Its one behaviour of its own is the Chrome
 * command, which opens ParagraphChromeDialogPage as an extension page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using BELRIDOR.FoundationLibrary;



namespace BELRIDOR.AppLibrary
    {
    public class ParagraphOutputDialogPage : DialogPage<ParagraphOutputPageContent>
        {
        protected bool OnChromeCommand(CommandContext cc)
            {
            // In the update pass the command only reports itself enabled; RunExtensionPage runs
            // only when the command is executed.
            if (cc.InUpdate)
                {
                cc.IsEnabled = true;
                return true;
                }

            RunExtensionPage<ParagraphChromeDialogPage>();
            return true;
            }
        
        public override bool OnCommand(CommandContext cc)
            {
            if (cc.IsItemCommand("Chrome"))
                {
                return OnChromeCommand(cc);
                }
            return base.OnCommand(cc);
            }

        public ParagraphOutputDialogPage()
            {
            Title = "Output";

            EnableOperations = true;

            InitializeComponent();
            }

        /// <summary>
        /// Each override from here on only calls the base member, so the page behaves as the base
        /// page does.
        /// </summary>
        protected override void InitializeComponent1()
            {
            base.InitializeComponent1();
            }

        protected override void InitialLoadFromBag()
            {
            base.InitialLoadFromBag();
            }

        protected override bool OnSelectedItemChanged(object c)
            { 
            return base.OnSelectedItemChanged(c);
            }

        protected override bool OnTextChanged(object c)
            {
            return base.OnTextChanged(c);
            }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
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

    }
