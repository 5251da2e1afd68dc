/*
 * Code-behind for a user control whose layout comes from its XAML markup, which the constructor
 * loads through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;


namespace BELRIDOR.AppLibrary
{
    /// <summary/>
    /// <remarks/>
    public partial class BrushPropertyBasicPageContent : UserControl
    {
        /// <summary/>
        /// <remarks/>
        public BrushPropertyBasicPageContent()
        {
            InitializeComponent();
        }
    }
 }
