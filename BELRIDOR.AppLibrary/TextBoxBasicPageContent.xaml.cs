using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for TextBoxBasicPageContent.xaml
    /// </summary>
    public partial class TextBoxBasicPageContent : UserControl
    {
        public TextBoxBasicPageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorRichtext/DialogPagesProperties/DialogPageTextBoxBasic/TextBoxBasicPageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
