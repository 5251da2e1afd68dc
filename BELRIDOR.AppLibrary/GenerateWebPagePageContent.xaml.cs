using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;


namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for GenerateWebPagePageContent.xaml
    /// </summary>
    public partial class GenerateWebPagePageContent : UserControl
    {
        public GenerateWebPagePageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorImage/DialogPages/DialogPageGenerateWebPage/GenerateWebPagePageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
