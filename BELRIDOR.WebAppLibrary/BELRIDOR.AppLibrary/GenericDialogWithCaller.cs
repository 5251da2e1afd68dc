/*
 * Extends GenericDialog<T> with a constructor that hands a Pane caller to the dialog's page; both
 * initialization overrides just defer to the base.
 */
using System.Windows;
using System.Windows.Controls;


namespace BELRIDOR.AppLibrary
{
  public class GenericDialogWithCaller<T, T2> : GenericDialog<T>
    where T : DialogPageBase, new()
    where T2 : Pane
  {
    #region Constructors

    public GenericDialogWithCaller(T2 caller)
    {

      // The caller is set before InitializeComponent runs.
      _mPage.Caller = caller;

      InitializeComponent();
    }

    protected override void InitializeComponent1()
    {
      base.InitializeComponent1();
    }
    protected override void EndInitializeComponent1()
    {

      base.EndInitializeComponent1();
    }
    #endregion

  }

}
