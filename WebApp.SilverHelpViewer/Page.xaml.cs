/*
 * Hosts the help viewer: a HelpLoader is given this page, then its PaneDock is shown inside Body.
 */
using BELRIDOR.AppLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.FoundationLibrary;

namespace WebApp.SilverHelpViewer
{
    public partial class Page : UserControl
    {
        public HelpLoader HelpLoader { get; set; }

        public Page()
        {
            // Creates the XAML elements, including Body, that are used below.
            InitializeComponent();
            HelpLoader = new HelpLoader();
            HelpLoader.LoadHelp(this);
            Body.Children.Add(HelpLoader.PaneDock);
  
        }
    }
}
