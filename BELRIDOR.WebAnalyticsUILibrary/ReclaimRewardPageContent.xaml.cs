/*
 * WPF user control for the reward page; all visible content comes from its XAML markup, which the
 * constructor loads.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.WebAnalyticsLibrary;
using BELRIDOR.WebAnalyticsServerLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// The ReclaimReward page content.
    /// </summary>
    public partial class ReclaimRewardPageContent : UserControl
    {
        #region Constructors Section

        /// <summary>
        /// ctor
        /// </summary>
        public ReclaimRewardPageContent()
        {
            // Loads the markup and assigns named elements. Code that reads them must run after
            // this call, not before it.
            InitializeComponent();
        }
        #endregion // Constructors Section
    } // ReclaimRewardPageContent.
} // BELRIDOR.WebAnalyticsUILibrary.
