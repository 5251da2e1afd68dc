/*
 * Defines a WPF user control whose constructor builds its content from the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using BELRIDOR.WebAnalyticsUILibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public partial class PickRegionPageContent : UserControl
    {
        #region Public Methods

        public PickRegionPageContent()
        {
            // Loads the XAML; named elements stay null until this call.
            InitializeComponent();
        }

        #endregion
    }
}
