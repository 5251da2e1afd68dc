/*
 * Nests a Sample value type inside the generic report composer, pairing a text item with an
 * integer count and a floating-point percentage.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
    public abstract partial class ReportComposerBase<T> : DisposableController, IVariableSource, IReportComposer, IController, System.IDisposable
    where T:WebAnalyticsFile
    {
        #region ChartType

        // ChartSuffix (None, SplitInfo, ...) is defined once, in code/Application/Library/ReportComposerBase.cs.
        #endregion

        #region ValueInfo
        public struct Sample
        {
            /// <summary>
            /// Sample is a struct, so assigning one copies all three fields, and changing a copy
            /// leaves the original untouched.
            /// </summary>
            public string Item;
            public int Count;
            public double Percent;
        }
        #endregion
    }
}
