using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for HyperlinkBasicPageContent.xaml
    /// </summary>
    public partial class HyperlinkBasicPageContent : UserControl
    {
        public HyperlinkBasicPageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorRichtext/DialogPagesProperties/DialogPageHyperlinkBasic/HyperlinkBasicPageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
