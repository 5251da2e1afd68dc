/*
 * WPF user control for the account-editing page; construction loads its XAML markup, and the class
 * adds no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The EditTeldedorAccount page content.
    /// </summary>
    public partial class EditTeldedorAccountPageContent : UserControl
    {
        #region Constructors Section

        /// <summary>
        /// ctor
        /// </summary>
        public EditTeldedorAccountPageContent()
        {
            // Must run in the constructor before anything reads the control's named elements,
            // because they are only assigned once the markup has been loaded.
            InitializeComponent();
        }
        #endregion // Constructors Section
    } // EditTeldedorAccountPageContent.
} // BELRIDOR.WebAnalyticsUILibrary.
