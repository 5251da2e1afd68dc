using BELRIDOR.FoundationLibrary;

using System.Windows.Controls;

using System.Windows;

namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// A standard text drawing dialog for drawing canvases.
  /// </summary>
  public class ShapeTextDialogPage : DialogPage<ShapeTextPageContent>
  {
    public ShapeTextDialogPage()
    {
      Title = "Text";
      EnableOperations = true;

      // Startup size is in WPF device-independent units.
      StartupSize = new Size(431, 627);

      InitializeComponent();
    }


    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
    }


    protected override void InitialLoadFromBag()
    {
      base.InitialLoadFromBag();
    }

    /// <summary>
    /// These overrides only forward to the base page, so the behavior is entirely the base page's.
    /// </summary>
    protected override bool OnSelectedItemChanged(object c)
    {
      return base.OnSelectedItemChanged(c);
    }

    protected override bool OnTextChanged(object c)
    {
      return base.OnTextChanged(c);
    }


    #region AcceptInput / ValidateInput

    /// <summary>
    /// AcceptInput is part of a global dialog framework (Page Step), and is invoked 
    /// once and only once for each time the dialog is invoked, not including
    /// Cancelation. It's the job of this method to collect data input by
    /// the user.
    /// </summary>

    public override bool AcceptInput()
    {
      // This adds nothing to the base page's input collection or validation.
      return base.AcceptInput();
    }

    /// <summary>
    /// This method validates dialog conditions before Accept can be called.
    /// </summary>
    public override bool ValidateInput()
    {
      return base.ValidateInput();

    }

    #endregion

  }
}
