using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for InsertTablePageContent.xaml
    /// </summary>
    public partial class InsertTablePageContent : UserControl
    {
        public InsertTablePageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorRichtext/DialogPages/DialogPageInsertTable/InsertTablePageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
