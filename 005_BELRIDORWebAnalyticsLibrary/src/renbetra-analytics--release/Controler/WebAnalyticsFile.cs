using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer, IController, System.IDisposable
    where T:WebAnalyticsFile
    {
        #region ChartType

        public enum ChartSuffix
        {
            None,
            SplitInfo
        }
        #endregion

        #region ValueInfo
        public struct Sample
        {
            public string Item;
            public int Count;
            public double Percent;
        }
        #endregion
    }
}
