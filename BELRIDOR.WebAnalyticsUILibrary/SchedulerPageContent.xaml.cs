/*
 * WPF user control for the scheduler page; its only work is loading the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

using BELRIDOR.AppLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The Scheduler page content.
    /// </summary>
    public partial class SchedulerPageContent : UserControl
    {      
        #region Constructors Section

        /// <summary>
        /// Parameterless so the control can be instantiated from XAML.
        /// </summary>
        public SchedulerPageContent()
        {
            // Loads the markup and connects named elements to this instance.
            InitializeComponent();
        }        
        #endregion // Constructors Section
    } // SchedulerPageContent.
} // BELRIDOR.WebAnalyticsUILibrary.
