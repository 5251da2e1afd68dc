/*
 * WPF user control whose layout comes from its XAML markup; the class holds no state and only
 * loads that markup.
 */
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
   /// <summary>
   /// The HelpReportSettings page content.
   /// </summary>
   public partial class HelpReportSettingsPageContent : UserControl
   {
       #region Constructors Section

        /// <summary>
        /// Parameterless, so XAML or code can create it directly.
        /// </summary>
        public HelpReportSettingsPageContent()
        {
            // Builds the visual tree described in the XAML markup.
            InitializeComponent();
        }
       #endregion // Constructors Section

   } // HelpReportSettingsPageContent.
} // BELRIDOR.WebAnalyticsUILibrary.
