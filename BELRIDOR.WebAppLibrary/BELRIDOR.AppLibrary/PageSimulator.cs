using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using BELRIDOR.FoundationLibrary;

// PageSimulator used to simulate a Page when it is instantiated and inserted inside a Page.
// In our help display, each Page is a panel. 
namespace BELRIDOR.AppLibrary
{
  /// <summary>
  /// Hosts content taken from a Page or another element, so it can be shown inside a panel as an
  /// ordinary UserControl.
  /// </summary>
  public class PageSimulator : UserControl, ICommandResponder
  {
    static PageSimulator()
    {
    }

    Storyboard _mStoryboard;
    public Storyboard Storyboard
    {
      get { return this._mStoryboard; }
      set { this._mStoryboard = value; }
    }

    public UIElement InnerContent
    {
      get { return base.Content as UIElement; }
      set { base.Content = value; }
    }

    public PageSimulator()
    {
      this.Loaded += new RoutedEventHandler(PageSimulator_Loaded);
    }
    // This constructor is similar to the copy constructor - mostly it is adapting
    // a Page to PageSimulator (which is not a Page itself).
    public PageSimulator(object contentToCopy) : this()
    {
      Page apage = contentToCopy as Page;
      PageSimulator ps = contentToCopy as PageSimulator;
      UIElement elem = contentToCopy as UIElement;
      BELRIDOR.WebAppLibrary.ControlsNotShared.DynamicPage idp = apage as BELRIDOR.WebAppLibrary.ControlsNotShared.DynamicPage;
      BELRIDOR.WebAppLibrary.ControlsNotShared.DynamicPage2 idp2 = apage as BELRIDOR.WebAppLibrary.ControlsNotShared.DynamicPage2;
      object content;
      if (idp != null)
      {
        // The body content is detached from the source page before it is reattached here, because
        // an element can have only one parent.
        content = idp.Inner.Body.Content;
        idp.Inner.Body.Content = null;
        this.SetContent(content);
      }
      else if (idp2 != null)
      {
        content = idp2.Inner.Body.Content;
        idp2.Inner.Body.Content = null;
        this.SetContent(content);
      }
      else if (elem != null)
      {
        // If attaching fails, the exception text is displayed in place of the content.
        try
        {
          this.SetContent(elem);
        }
        catch (Exception ex)
        {
          this.SetContent(ex.ToLongString("Clone Element"));
          return;
        }
      }
    }

    protected void SetContent(object x)
    {
      // Strings are wrapped in a TextBlock. Any other value that is not a UIElement makes the cast
      // throw.
      if (x is string)
      {
        TextBlock tb = new TextBlock();
        Run run = new Run();
        run.Text = x as string;
        tb.Inlines.Add(run);
        base.Content = tb;
      }
      else
      {
        base.Content = (UIElement)x;
      }
    }

    public void SelectPrimary()
    {
      ((FrameworkElement)this).Focus();
    }

    private void PageSimulator_Loaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// This lets commands reach the inner content first when that content responds to commands.
    /// </summary>
    public virtual object GetFirstResponder()
    {
      // return the inner content if it is an ICommandResponder
      if (this.Content is ICommandResponder)
      {
        return (ICommandResponder)this.Content;
      }
      else return this;
    }

    public virtual bool OnCommand(CommandContext cc)
    {
      return false;
    }
  }
}
