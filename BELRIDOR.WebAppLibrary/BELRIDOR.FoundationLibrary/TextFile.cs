using System;
using System.IO;
using System.Text;
using System.Collections.Generic;


namespace BELRIDOR.FoundationLibrary
{
  /// <summary>
  ///  Representation of a Text File.  It reads a Text File and breaks it up into
  ///  a collection of TextFileLine values.
  /// </summary>
  public class TextFile : BaseFile
  {
    #region Properties

    /// <summary>
    /// Lines of the file
    /// </summary>
    public List<TextFileLine> Lines { get { return _mLines; } }
    private List<TextFileLine> _mLines = new List<TextFileLine>();

    #endregion

    #region Constructors

    public TextFile()
      : base()
    {
    }
    #endregion

    #region Methods
    protected override void Load1(TextReader lr)
    {
      // Lines are appended to the existing list, so loading twice accumulates both files.
      while (lr.Peek() != -1)
      {
        // ReadLine strips the line terminators; SaveToString puts them back.
        string ln = lr.ReadLine();
        _mLines.Add(new TextFileLine(ln));
      }
    }
    /// <summary>
    /// Count occurences of something in the text file.
    /// </summary>
    protected override int CountOccurrences1(IFindTextSource ls)
    {
      int total = 0;

      foreach (TextFileLine lv in this.Lines)
      {
        // Each line is counted on its own, so a match spanning a line break is never seen.
        total += ls.Count(lv.Source);
      }
      return total;

    }


    /// <summary>
    /// Returns the lines of the file joined into a single string.
    /// </summary>
    public String SaveToString()
    {
      StringBuilder sb = new StringBuilder(512);

      foreach (TextFileLine t in this.Lines)
      {
        // AppendLine uses Environment.NewLine after every line, including the last, so the
        // original line endings are not preserved.
        sb.AppendLine(t.Source);
      }
      return sb.ToString();

    }
    #endregion

  } // TextFile Class
}
