/*
 * A user control with no behavior beyond loading its declared layout, so its appearance comes
 * wholly from that layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.AppLibrary
{
    public partial class TablePatternSelectorPageContent : UserControl
    {
        /// <summary>
        /// Touching named child elements before InitializeComponent would hit null references.
        /// </summary>
        public TablePatternSelectorPageContent()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
