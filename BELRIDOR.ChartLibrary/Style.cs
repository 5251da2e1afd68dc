/*
 * Holds optional display settings for one cell, plus a string-keyed property bag that is read back
 * through a typed accessor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.ChartLibrary
{
  public class CellStyle
  {
    public FontWeight? FontWeight
    {
      get;
      set;
    }

    public Brush Background
    {
      get;
      set;
    }

    public object OutputCell
    {
      get;
      set;
    }

    public ValueFormat? ValueFormat
    {
      get;
      set;
    }

    public string Label
    {
      get;
      set;
    }


    public Dictionary<string, object> Properties = new Dictionary<string, object>();

    /// <summary>
    /// A missing name yields default(T), for example 0 for int. A present value is first converted
    /// to T by Value.SafeGetValue, and then cast.
    /// </summary>
    public T Property<T>(string name)
    {
      if (!this.Properties.ContainsKey(name))
      {
        return default(T);
      }

      return (T)Value.SafeGetValue(typeof(T), this.Properties[name]);
    }
  }
}
