/*
 * Code-behind for the license purchase page; its only step is loading the XAML through
 * InitializeComponent.
 */
namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Interaction logic for PurchaseLicensePageContent.xaml
    /// </summary>
    public partial class PurchaseLicensePageContent
    {
        #region Public Members

        public PurchaseLicensePageContent()
        {
            InitializeComponent();
        }

        #endregion Public Members
    }
}
