/*
 * Keeps report tables in a dictionary keyed by name, lets callers look them up by name and walks
 * every row of every table as one flat sequence. Adding a table under an existing name replaces
 * the earlier one.
 */
using System.Collections.Generic;
using System.Data;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.ChartLibrary
{
  public class ReportTableSet
  {
    protected Dictionary<string, ReportTable> _mReportTables = new Dictionary<string, ReportTable>();

    public ReportTableSet()
    {

    }

    public IEnumerable<ReportTable> Tables
    {
      get { return _mReportTables.Values; }
    }

    public IEnumerable<DataRow> AllDataRows
    {
      get
      {
        // Rows are produced lazily as the caller enumerates; adding tables mid-enumeration makes
        // the dictionary enumerator throw.
        foreach(var dt in Tables)
        { 
          foreach(DataRow r in dt.DataRows)
          {
            yield return r;
          }
        }
      }
    }

    public ReportTable this[string name]
    {
      get {
        var r = default(ReportTable);

        // When the name is absent, TryGetValue leaves r at its default value, so the indexer
        // returns that instead of throwing.
        _mReportTables.TryGetValue(name, out r);

        return r;

      }
    }


    public bool ContainsTable(string name)
    {
      return _mReportTables.ContainsKey(name);
    }

    public void Add(ReportTable dt)
    {
      _mReportTables[dt.TableName] = dt;
    }
    /// <summary>
    /// The given name need not match dt.TableName, so the table is found only under this name.
    /// </summary>
    public void Add(string name, ReportTable dt)
    {
      _mReportTables[name] = dt;
    }

  }
}
