/*
 * Pairs each of the four Trend values with a lowercase display word. The ToUI extension converts a
 * Trend through a newly built collection on every call.
 */
namespace BELRIDOR.ChartLibrary
{
  public static class Extensions_Trend
  {
    public static string ToUI(this Trend self)
    {
      return new TrendUIValueCollection().ToUI(self);
    }
  }

  public class TrendUIValueCollection : BELRIDOR.AppLibrary.UIValueCollection
  {
    public TrendUIValueCollection() : this(false, false) { }

    public TrendUIValueCollection(bool addAsIs, bool addDefault)
      : base(addAsIs, addDefault)
    {
      this.Add((object) Trend.Decreasing , "decreasing" );
      this.Add((object) Trend.Increasing , "increasing"  );
      this.Add((object) Trend.Indeterminable , "indeterminable"  );
      this.Add((object) Trend.Stable , "stable"  );
    }

    /// <summary>
    /// `new` hides the base class's Default with a shared instance. ToUI builds its own collection
    /// and does not read this field.
    /// </summary>
    public static new TrendUIValueCollection Default = new TrendUIValueCollection(false, false);

  }
}
