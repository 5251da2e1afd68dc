/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
	public partial class ComboBoxBasicPageContent : UserControl
        {
        public ComboBoxBasicPageContent()
            {
            InitializeComponent();
            }
        }
    }
