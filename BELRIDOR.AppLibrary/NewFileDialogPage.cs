/*
 * Dialog page titled "New File" with a fixed startup size, which places a new TemplateSelector
 * into its content body during component setup. Its DialogPage overrides only defer to the base
 * class, and NewPath is not assigned here.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
namespace BELRIDOR.AppLibrary
{
  public class NewFileDialogPage : DialogPage<NewFileContent>
  {
    public TemplateSelector TemplateSelector {get;set;}
    public IUrl NewPath {get;set;}

    public NewFileDialogPage()
    {
      Title = "New File";
      StartupSize = new Size(551, 423);
      InitializeComponent();
    }

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
      TemplateSelector = new TemplateSelector();
      Content._mBody.Children.Add(TemplateSelector);
    }

    // DialogPage Interface
    public override void LoadFromBackend()
    {
      base.LoadFromBackend();
    }
    public override bool ValidateInput()
    {
      return base.ValidateInput();
    }
    public override bool AcceptInput()
    {
      return base.AcceptInput();
    }
    public override bool OnCommand(CommandContext cc)
    {
      return base.OnCommand(cc);
    }
  }
}
