using System.Windows;
using System.Windows.Controls;

using BELRIDOR.TheTestFactory;

using Microsoft.Win32;

using BELRIDOR.ApplicationLibrary;
using BELRIDOR.LocalCache;

namespace BELRIDOR.AppLibrary
{
    public partial class ChromeBasicPageContent : UserControl
    {
        #region Constructor

        public ChromeBasicPageContent()
        {
            this.InitializeComponent();
        }

        #endregion

    }
}
