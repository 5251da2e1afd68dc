/*
 * A dialog page built on DialogPage<MatrixBasicPageContent>, titled "Matrix" with operations
 * enabled. Its one added behaviour is in InitializeComponent1, which fills the
 * sync_MatrixControlType list and passes Content._mLibrary and sync_MatrixColumns to
 * MatrixFactory. Every other hook only forwards to DialogPage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

using BELRIDOR;

namespace BELRIDOR.AppLibrary
{
    public class MatrixBasicDialogPage : DialogPage<MatrixBasicPageContent>
    {
        public MatrixBasicDialogPage()
            : base()
        {
            Title = "Matrix";

            EnableOperations = true;

            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            // The base step runs first, so Content's controls are used here only after DialogPage
            // has done its own set-up.
            base.InitializeComponent1();
            // A new collection is assigned on each call, replacing any earlier ItemsSource.
            Content.sync_MatrixControlType.ItemsSource = new MatrixControlTypeUIValueCollection(true, false);
            MatrixFactory.AttachLibraryBehavior(Content._mLibrary, Content.sync_MatrixColumns);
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

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
