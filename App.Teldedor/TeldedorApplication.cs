using System;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsUILibrary;

namespace App.Teldedor
{
    /// <summary>
    /// TELDEDOR - Web Analysis Report Generator: AnalyticsBaseApplication, which opens the
    /// TeldedorAnalyticsMdiEditor, under the TELDEDOR brand.
    /// </summary>
    public class TeldedorApplication : AnalyticsBaseApplication
    {
        [STAThread]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            // Branding is set before the application is constructed and initialised, so both see
            // the TELDEDOR company and name.
            Branding.Company = Manufacturer.WebAnalysis;
            Branding.Name = Brand.TeldedorReporting;

            TeldedorApplication application = new TeldedorApplication();
            application.MainInitializeComponent();
            application.Run();
        }
    }
}
