/*
 * Backs a WPF user control; InitializeComponent in the constructor loads the markup layout, and no
 * other logic runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
    public partial class ScaleImagePageContent : UserControl
    {
        public ScaleImagePageContent()
        {
            InitializeComponent();
        }
    }
}
