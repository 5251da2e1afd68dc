/*
 * Builds a matrix block from the Columns and Questions text fields and a chosen control type,
 * shows it in a live preview, and hands it back through NewBlocks when the dialog validates.
 * GenerateControl is the single builder: GeneratePreview calls it after loading and on each input
 * change, and ValidateInput calls it once more for the final result. The preview and the final
 * block are built separately, so the block in NewBlocks is not the one shown in the preview.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class InsertMatrixDialogPage : DialogPage<InsertMatrixPageContent>
    {
        #region Overrides

        public override bool OnCommand(CommandContext cc) {
            return base.OnCommand(cc);
        }
        #endregion

        #region Container
        /// <summary>
        /// Replaced on every ValidateInput call with a new list holding exactly one generated
        /// block.
        /// </summary>
        public List<Block> NewBlocks { get; set; }
        #endregion

        #region Constructors and Initialization
        public InsertMatrixDialogPage() {
            // Title is set first because DialogTitle copies its value on the next line.
            Title = "Insert Matrix";
            DialogTitle = Title;
            StartupSize = new Size(674, 546);
            EnableScrollViewer = false;
            // Runs after the size and scroll settings are assigned.
            InitializeComponent();
        }
        protected override void InitializeComponent1() {
            base.InitializeComponent1();
            // Fills the control-type choices that GenerateControl later reads as a
            // MatrixControlType enum.
            Content.registry_first_MatrixControlType.ItemsSource = new MatrixControlTypeUIValueCollection(false, false);

            MatrixFactory.AttachLibraryBehavior(Content._mColumnLibrary, Content.registry_Columns);
            MatrixFactory.AttachSampleBehavior(Content._mQuestionLibrary, Content.registry_Questions);

            Content._mTop.MorphIntoSplitter();
            Content._mOuter.MorphIntoSplitter();
        }
        #endregion

        #region Loading and Saving        
        public override void LoadFromBackend() {
            base.LoadFromBackend();
            // The preview is built after the base load, so it reflects the values just loaded.
            GeneratePreview();
        }

        //Sync events
        protected override void LoadSettings1() {
            base.LoadSettings1();
        }

        protected override void SaveSettings1() {
            base.SaveSettings1();
        }

        protected override void OnInputChanged(object c) {
            base.OnInputChanged(c);

            // Changes reported by the preview control itself are skipped, so replacing its
            // Document does not trigger another rebuild.
            if (c != Content._mPreview)
                GeneratePreview();
        }
        #endregion

        #region Validation and Submission
        public override bool AcceptInput() {
            return base.AcceptInput();
        }

        public override bool ValidateInput() {
            // The block is built before base validation runs, so NewBlocks is filled even if the
            // base then rejects the input.
            NewBlocks = new List<Block>();
            NewBlocks.Add(GenerateControl());
            return base.ValidateInput();
        }
        #endregion

        private void GeneratePreview() {
            FlowDocument fd = new FlowDocument();
            fd.Blocks.Add(GenerateControl());
            // When the caller is a RichTextEditor, the preview borrows that editor document's
            // resources so the block can resolve the same resources it will use once inserted.
            if (Caller is RichTextEditor)
                fd.Resources = (Caller as RichTextEditor).TextBox.Document.Resources;

            Content._mPreview.Document = fd;
        }

        #region Control Generation

        private Block GenerateControl() {
            string temp_cols = Content.registry_Columns.GetControlString();
            // Each text field is turned into a StringList using StringParseMethod.Newlines before
            // being given to the factory.
            StringList colsList = new StringList(temp_cols, StringParseMethod.Newlines);
            string temp_q = Content.registry_Questions.GetControlString();
            StringList qList = new StringList(temp_q, StringParseMethod.Newlines);

            MatrixFactory factory = new MatrixFactory() {
                Columns = colsList,
                Questions = qList,
                ControlType = Content.registry_first_MatrixControlType.GetControlEnum<MatrixControlType>(),
            };

            return factory.Generate();
        }

        #endregion
    }
}
