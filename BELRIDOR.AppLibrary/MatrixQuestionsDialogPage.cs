/*
 * Implements the Questions page of a dialog as a DialogPage holding MatrixQuestionsPageContent.
 * After the base component setup, InitializeComponent1 hands the content's _mSamples and
 * sync_MatrixQuestions to MatrixFactory.AttachSampleBehavior, so the two are linked through that
 * call. The rest of the overrides, including OnCommand, simply return the base results.
 */
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    #region Dialog Page: Matrix Questions Question
    public class MatrixQuestionsDialogPage : DialogPage<MatrixQuestionsPageContent>  
    {
        public MatrixQuestionsDialogPage()
        {
            Title = "Questions";
            EnableOperations = true;
            InitializeComponent();
        }

        override protected void InitializeComponent1()
        {
            base.InitializeComponent1();
            // The sample behaviour is attached only after base initialization has finished. It
            // receives both content members together in this order: _mSamples first,
            // sync_MatrixQuestions second.
            MatrixFactory.AttachSampleBehavior(Content._mSamples, Content.sync_MatrixQuestions);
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

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
    #endregion
}
