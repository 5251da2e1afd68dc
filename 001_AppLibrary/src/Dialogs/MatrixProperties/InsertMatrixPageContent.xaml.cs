using System.Windows;
using System.Windows.Controls;

using BELRIDOR.TheTestFactory;

using Microsoft.Win32;


using BELRIDOR.CustomEditor;
using BELRIDOR.ApplicationLibrary;
using BELRIDOR.LocalCache;

namespace BELRIDOR.AppLibrary
{
    public partial class InsertMatrixPageContent : UserControl
    {
        #region Constructor

        public InsertMatrixPageContent()
        {
            this.InitializeComponent();
        }

        #endregion

    }
}
