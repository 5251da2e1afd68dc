/*
 * Runs the "Paragraph" dialog, which adds Borders and Chrome commands that each open a further
 * page. OnCommand sends those two item commands to their handlers, and every other command goes to
 * the base page.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace BELRIDOR.AppLibrary
{
    public class TextBlockBasicDialogPage : DialogPage<TextBlockBasicPageContent>
    {
        #region Extension Points
        protected bool OnBordersCommand(CommandContext cc) {
            // During an update pass the command is only marked enabled and reported as handled.
            // The page opens only when the command is actually run.
            if (cc.InUpdate) { cc.IsEnabled = true; return true; }
            RunExtensionPage<TextBlockBorderDialogPage>();
            return true;
        }
        /// <summary>
        /// Follows the same update-then-run pattern as OnBordersCommand, but opens
        /// ParagraphChromeDialogPage.
        /// </summary>
        protected bool OnChromeCommand(CommandContext cc) {
            if (cc.InUpdate) { cc.IsEnabled = true; return true; }
            RunExtensionPage<ParagraphChromeDialogPage>();
            return true;
        }
        #endregion

        #region Constructors and Initialization

        public override bool OnCommand(CommandContext cc) {
            // Item names are checked in order, and the first match handles the command. Unmatched
            // commands fall through to the base handler.
            if (cc.IsItemCommand("Borders")) return OnBordersCommand(cc);
            if (cc.IsItemCommand("Chrome")) return OnChromeCommand(cc);

            return base.OnCommand(cc);
        }

        public TextBlockBasicDialogPage() {
            Title = "Paragraph";
            EnableOperations = true;
            InitializeComponent();
        }

        protected override void InitializeComponent1() {
            base.InitializeComponent1();
            // Supplies the alignment choices for the sync_TextAlignment control.
            Content.sync_TextAlignment.ItemsSource = new TextAlignmentUIValueCollection(true, true);
        }
        #endregion

        #region Loading from Bag

        protected override void InitialLoadFromBag() {
            base.InitialLoadFromBag();
        }

        protected override bool OnSelectedItemChanged(object c) {
            return base.OnSelectedItemChanged(c);
        }
        #endregion

        #region Parsing and Sync Events

        protected override bool OnTextChanged(object c) {
            return base.OnTextChanged(c);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e) {
            base.OnPreviewKeyUp(e);
        }
        #endregion

        #region Validation & Submission

        public override bool AcceptInput() {
            return base.AcceptInput();
        }

        public override bool ValidateInput() {
            return base.ValidateInput();
        }
        #endregion
    }
}
