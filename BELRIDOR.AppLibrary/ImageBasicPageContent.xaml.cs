using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for ImageBasicPageContent.xaml
    /// </summary>
    public partial class ImageBasicPageContent : UserControl
    {
        public ImageBasicPageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorRichtext/DialogPagesProperties/DialogPageImageBasic/ImageBasicPageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
