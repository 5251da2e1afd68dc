using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xaml;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for ChromeBorderStyleSelectorPageContent.xaml
    /// </summary>
    public partial class ChromeBorderStyleSelectorPageContent : UserControl
    {
        public ChromeBorderStyleSelectorPageContent()
        {
#if NETFX_35
            string xamlPath = "/BELRIDOR.AppLibrary;component/EditorResources/DialogPagesProperties/DialogPageChromeBorderStyleSelector/ChromeBorderStyleSelectorPageContent.xaml";
            System.Windows.Application.LoadComponent(this, new Uri(xamlPath, UriKind.Relative));
#else
            InitializeComponent();
#endif
        }
    }
}
