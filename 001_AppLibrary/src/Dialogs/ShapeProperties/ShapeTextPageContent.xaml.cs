using System.Windows;
using System.Windows.Controls;

using BELRIDOR.TheTestFactory;

using Microsoft.Win32;

using BELRIDOR.CustomEditor;
using BELRIDOR.ApplicationLibrary;
using BELRIDOR.LocalCache;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for ShapeTextPageContent.xaml
    /// </summary>
    public partial class ShapeTextPageContent : UserControl
    {
        #region Constructor

        public ShapeTextPageContent()
        {
            this.InitializeComponent();
        }

        #endregion

    }
}
