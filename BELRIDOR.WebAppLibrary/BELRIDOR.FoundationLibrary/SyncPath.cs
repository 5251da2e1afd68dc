using System;
using System.Collections.Generic;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{

  /// <summary>
  /// A structured representation of a path of strings.
  /// </summary>

  public class SyncPath : List<string>, IComparable<SyncPath>
  {

    #region CompareTo Members
    public int CompareTo(SyncPath other)
    {
      // Ordering and equality both use the '/'-joined string, so ["a/b"] and ["a","b"] compare
      // equal and hash alike.
      return this.ToString().CompareTo(other.ToString());
    }
    public override int GetHashCode()
    {
      return this.ToString().GetHashCode();
    }
    public int CompareTo(object obj)
    {
      // Any non-SyncPath sorts before this path, which also makes Equals false for other types.
      return obj is SyncPath ? CompareTo((SyncPath)obj) : -1;
    }
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      return CompareTo(obj) == 0;

    }
    #endregion

    #region Properties


    #region First, Last
    /// <summary>
    /// Return/Assign the first element in the list.
    /// </summary>
    public string First
    {
      get
      {
        // GetAt returns null on an empty path, but the setter throws ArgumentOutOfRangeException
        // there.
        return GetAt(0);
      }
      set
      {
        base[0] = value;
      }
    }
    /// <summary>
    /// Return/Assign the last element in the list.
    /// </summary>
    public string Last
    {
      get
      {
        return GetAt(Count - 1);
      }
      set
      {
        base[Count - 1] = value;
      }
    }

    #endregion
  
    #endregion

    #region Constructors

    /// <summary>
    /// Parameterless Constructor
    /// </summary>
    public SyncPath()
    {

    }
    /// <summary>
    /// Load a Path from a string.
    /// </summary>
    public SyncPath(string pstr)
    {
      char[] dels = { '\\', '/' };
      // Split keeps empty parts: "/a/b" loads as ["", "a", "b"], and "a\\b" splits like "a/b".
      Load(pstr, dels);
    }
    /// <summary>
    /// Load a path from a string using a single deliminator.
    /// </summary>
    public SyncPath(string pstr, char del)
    {

      char[] dels = { del };
      Load(pstr, dels);
    }
    public SyncPath(string first, string second, params string[] more)
    {
      base.Add(first);
      base.Add(second);
      foreach (string s in more)
      {
        base.Add(s);
      }
    }
    /// <summary>
    /// Build a path from a list of strings.
    /// </summary>
    public SyncPath(string[] lpath)
    {
      base.AddRange(lpath);
    }

    /// <summary>
    /// Add a series of individual values to the path. E.g
    /// SyncPath("foo","bar") would be represent path /foo/bar
    /// </summary>
    /// <param name="args">Items which can be converted into a string. The items 
	///  are each added to the path
    /// int order.
    /// </param>
    public SyncPath(params object[] args)
    {
      foreach (object obj in args)
      {
        // A null argument throws NullReferenceException.
        base.Add(obj.ToString());
      }
    }
    /// <summary>
    /// Concatenate a series of paths to form a new path. This concatenation 
    /// is adhoc and could possibly lead to a malformed path but its useful 
    /// to join things together.
    /// </summary>
    public SyncPath(params SyncPath[] paths)
    {
      foreach (SyncPath path in paths)
      {
        foreach (string s in path)
        {
          base.Add(s);
        }
      }
    }
    public SyncPath(SyncPath prefix, String prop, SyncPath suffix)
    {

      foreach (String pre in prefix)
      {
        String s = pre;
        base.Add(s);
      }
      base.Add(prop);
      foreach (String suf in suffix)
      {
        String s = suf;
        base.Add(s);
      }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Return a Clone of the Path.
    /// </summary>
    public SyncPath Clone()
    {
      // Binds to the params SyncPath[] constructor, which copies the strings into a new list; the
      // params object[] overload would give a single element.
      return new SyncPath(this);
    }
    /// <summary>
    /// Return a Safe XML name for The string
    /// </summary>
    public static string GetSafeName(string name)
    {
      return name.IsNull() ? name : name.ToIdentifier();
    }
    /// <summary>
    /// Return an XML Safe Representation of the Path.
    /// </summary>
    public SyncPath ToXmlPath()
    {
      // Builds a new path; this one is left unchanged.
      SyncPath path = new SyncPath();
      foreach (string str in this)
      {

        path.Add(GetSafeName(str));
      }
      return path;

    }

    /// <summary>
    /// Append an existing path onto this one.
    /// </summary>
    public void Add(SyncPath other)
    {
      base.AddRange(other);
    }


    /// <summary>
    /// Get the element at position idx.
    /// </summary>
    public string GetAt(int idx)
    {
      if (idx < 0 || idx >= Count) return null;
      return base[idx];
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Load a Path from a string.
    /// </summary>
    /// <param name="pstr">The command string</param>
    /// <param name="dels">The deliminators to use</param>
    protected void Load(string pstr, char[] dels)
    {
      string[] strings = pstr.Split(dels);
      // Cleared first, so any earlier contents are replaced.
      base.Clear();
      foreach (string s in strings)
      {
        base.Add(s);
      }

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Return a path without the left item.
    /// </summary>
    public SyncPath PopLeft()
    {
      SyncPath op = new SyncPath();
      // Starts at 1 to drop the first element; an empty or one-element path gives an empty result,
      // and this path is not modified.
      for (int i = 1; i < Count; i++)
        op.Add(base[i]);
      return op;
    }

    /// <summary>
    /// Form a subpath using the Index + Length.
    /// </summary>
    /// <param name="idx">Index of the First Element</param>
    /// <param name="len">How many elements to include</param>
    public SyncPath Subpath(int idx, int len)
    {
      SyncPath op = new SyncPath();
      // Requires idx >= 0 and idx + len <= Count, otherwise the indexer throws; len <= 0 gives an
      // empty path.
      for (int i = idx; i < idx + len; i++)
        op.Add(base[i]);
      return op;
    }

    /// <summary>
    /// Return the string representation of this path.
    /// </summary>
    /// <returns>path delimieted by slash</returns>
    public override String ToString()
    {
      return this.ToString('/');
    }

    /// <summary>
    /// Produce a string representation of the string using the specified 
    /// deliminator.
    /// </summary>
    /// <param name="del">Deliminator to use</param>
    public String ToString(char del)
    {
      StringBuilder sb = new StringBuilder(64);
      foreach (string part in this)
      {
        // The delimiter test uses the text built so far, not the position, so leading empty parts
        // vanish: ["", "a", "b"] gives "a/b", not "/a/b".
        if (sb.Length > 0)
        {
          sb.Append(del);
        }
        sb.Append(part);
      }
      return sb.ToString();
    }
    #endregion

  } // SyncPath Class
}
