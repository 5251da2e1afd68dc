/*
 * Code-behind for a test dialog window. The constructor only loads the window's markup-defined
 * content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.Linq;
using Ionic.Zip;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml.XPath;
using System.ServiceModel;
using BELRIDOR.FoundationLibrary;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace BELRIDOR.AppLibrary.DialogPages
{
    public partial class TestWindow : Window
    {
        public TestWindow()
        {
            InitializeComponent();
        }
    }
}
