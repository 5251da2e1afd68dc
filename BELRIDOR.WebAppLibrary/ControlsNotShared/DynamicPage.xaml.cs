using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary; // pane

// In Silverlight, this is used for all our help files.
// We take the html body content and add it into our own XAML object.
// It is contained in an intervening SimpleNavigationFrame.
namespace BELRIDOR.WebAppLibrary.ControlsNotShared
{
  // This is the file created for help files.
  public partial class DynamicPage : Page
  {
    private SimpleNavigationFrame _mInner;
    public SimpleNavigationFrame Inner
    {
      get { return _mInner; }
    }
    public DynamicPage()
    {
      this.InitializeComponent();
      _mInner = new SimpleNavigationFrame();
      this.Content = _mInner;
    }
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
      string x = e.Uri.ToString();

      // hack
      int offset = x.IndexOf("#topic=");
      // The topic url is everything after "#topic=" (7 characters). For example,
      // "page#topic=a%2Fb.htm" navigates to "a/b.htm" once unescaped.
      string url = x.Substring(offset + 7);

      url = Uri.UnescapeDataString(url);

      Url _Url = new Url(url);
      this._mInner.Navigate(_Url);
    }
  }
}
