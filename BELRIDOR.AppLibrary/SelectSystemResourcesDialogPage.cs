/*
 * Dialog page that offers two embedded sample resource files in a list, and enables OK only while
 * one of them is selected.
 */
using System.Windows.Controls;
using System.Windows.Media;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  public class SelectSystemResourcesDialogPage : DialogPage<SelectSystemResourcesPageContent>
  {
    public SelectSystemResourcesDialogPage()
    {
      InitializeComponent();
    }

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();

      // Each entry pairs a display name with an embedded resource URL inside this library.
      Content._mList.AddItem("Borders", new Url("embedded:BELRIDOR.AppLibrary/Themes/Samples/Borders.xaml"));
      Content._mList.AddItem("Brushes", new Url("embedded:BELRIDOR.AppLibrary/Themes/Samples/Brushes.xaml"));
    }


    protected override void LoadSettings1()
    {
      base.LoadSettings1();
    }


    public override bool AcceptInput()
    {
      return base.AcceptInput();
    }

    public override bool ValidateInput()
    {
      bool b = base.ValidateInput();
      return b;
    }

    protected override void CheckRefreshStatus()
    {
      base.CheckRefreshStatus();

      // OK is disabled until the user selects an entry, so accepting always has a resource to use.
      Dialog.OkButton.IsEnabled = Content._mList.SelectedItem != null;
    }

    /// <summary>
    /// Allows inheritors of Page to respond to commands.
    /// </summary>
    public override bool OnCommand(CommandContext cc)
    {
      return base.OnCommand(cc);
    }


  }

}
