/*
 * WPF user control for the archive page; construction loads its XAML layout, and the class defines
 * no fields or handlers of its own.
 */
using System.Windows;
using System.ServiceModel;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The SaveArchive page content.
    /// </summary>
    public partial class SaveArchivePageContent : UserControl
    {        

        #region Constructors Section

        /// <summary>
        /// ctor
        /// </summary>
        public SaveArchivePageContent()
        {
            // Creates the controls declared in the XAML. The instance stays empty if this call is
            // skipped or throws.
            InitializeComponent();
        }
        #endregion // Constructors Section
    } // SaveArchivePageContent.
} // BELRIDOR.WebAnalyticsUILibrary.
