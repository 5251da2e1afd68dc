/*
 * WPF user control whose content is defined entirely in its XAML markup; this class only loads
 * that markup when an instance is created.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The ChangeTeldedorPassword page content.
    /// </summary>
    public partial class ChangeTeldedorPasswordPageContent : UserControl
    {
        #region Constructors Section

        /// <summary>
        /// ctor
        /// </summary>
        public ChangeTeldedorPasswordPageContent()
        {
            // Loads the XAML layout and connects its named elements to this instance. Without this
            // call the control shows nothing and named element fields stay null.
            InitializeComponent();
        }
        #endregion // Constructors Section
    } // ChangeTeldedorPasswordPageContent.
} // BELRIDOR.WebAnalyticsUILibrary.
