/*
 * Transition property page with a fixed startup size of 336 by 625. It fills the transition type
 * and direction combos and adds a TransitionPreview to the wrapper panel. After each operation,
 * the preview's UsedTransition is written to the bag.
 */
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using BELRIDOR.FoundationLibrary;
using D = System.Diagnostics;

namespace BELRIDOR.AppLibrary
{
	public class TransitionBasicDialogPage : DialogPage<TransitionBasicPageContent>
	{
		TransitionPreview Preview { get; set; }
		
		public TransitionBasicDialogPage()
		{
			Title = "Transition Properties";
			TabTitle = "Transitions";
			EnableOperations = true;
			StartupSize = new System.Windows.Size(336, 625);
			
			InitializeComponent();
		}
		
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
			
			Content.sync_TransitionType.ItemsSource = new TransitionTypeUIValueCollection(true, true);
			Content.sync_TransitionDirection.ItemsSource = new TransitionDirectionUIValueCollection(true, true);
			
			Preview = new TransitionPreview();
			Content._mWrapper.Children.Add(Preview);
		}
		
		protected override void InitialLoadFromBag()
		{
			base.InitialLoadFromBag();
		}
		
		protected override bool OnSelectedItemChanged(object c)
		{
			return base.OnSelectedItemChanged(c);
		}
		
		protected override void OnPostOperation()
		{
			// The preview's transition is stored with SaveToBag().SetObject before the base
			// post-operation step runs.
			this.SaveToBag().SetObject(Preview.UsedTransition);
			
			base.OnPostOperation();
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
