using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for InsertImagePageContent.xaml
    /// </summary>
    public partial class InsertImagePageContent : UserControl
    {
        public InsertImagePageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorRichtext/DialogPages/DialogPageInsertImage/InsertImagePageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
