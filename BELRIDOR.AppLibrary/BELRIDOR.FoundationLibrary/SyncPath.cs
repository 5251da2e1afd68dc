/*
 * An ordered list of path elements, filled by splitting text on slashes or backslashes or by
 * joining other paths. ToString rejoins the elements with '/', and comparison, equality and
 * hashing all use that joined text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
    public class SyncPath : List<string>, IComparable<SyncPath>
    {
        /// <summary>
        /// Uses string.CompareTo on the joined forms, so ["a/b"] and ["a","b"] compare equal.
        /// </summary>
        public int CompareTo(SyncPath other)
        {
            return this.ToString().CompareTo(other.ToString());
        }
        /// <summary>
        /// Hashes the same joined text that Equals compares, so equal paths always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
        /// <summary>
        /// Any object that is not a SyncPath orders before this one and is never equal to it.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj is SyncPath)
                return this.CompareTo((SyncPath)obj);
            return -1;
        }
        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;
            return this.CompareTo(obj) == 0;
        }

        #region PROPERTIES
        #region FIRST
        /// <summary>
        /// Getters return null on an empty path; setters throw there, through List's indexer.
        /// </summary>
        public string First
        {
            get { return this.GetAt(0); }
            set { this[0] = value; }
        }
        #endregion
        #region LAST
        public string Last
        {
            get { return this.GetAt(this.Count - 1); }
            set { this[this.Count - 1] = value; }
        }
        #endregion
        #endregion
        #region CONSTRUCTION
        public SyncPath()
        {
        }
        /// <summary>
        /// Split keeps empty elements: "a\b/c" gives ["a","b","c"], "/x" gives ["","x"], and ""
        /// gives a single empty element.
        /// </summary>
        public SyncPath(string pstr)
        {
            char[] dels = new char[] { '\\', '/' };
            this.Load(pstr, dels);
        }
        public SyncPath(string pstr, char del)
        {
            char[] dels = new char[] { del };
            this.Load(pstr, dels);
        }
        /// <summary>
        /// Two or more strings are taken as ready-made elements and are not split.
        /// </summary>
        public SyncPath(string first, string second, params string[] more)
        {
            base.Add(first);
            base.Add(second);

            foreach (string s in more)
                base.Add(s);
        }
        public SyncPath(string[] lpath)
        {
            this.AddRange(lpath);
        }
        /// <summary>
        /// Each argument's ToString becomes one element, unsplit.
        /// </summary>
        public SyncPath(params Object[] args)
        {
            foreach (Object arg in args)
                base.Add(arg.ToString());
        }
        /// <summary>
        /// Concatenates the elements of every path in order. Two SyncPath arguments pick this
        /// overload over the object one.
        /// </summary>
        public SyncPath(params SyncPath[] paths)
        {
            foreach (SyncPath pth in paths)
            {
                foreach (string s in pth)
                    base.Add(s);
            }
        }
        #endregion
        #region METHODS
        public SyncPath(SyncPath prefix, string prop, SyncPath suffix)
        {
            foreach (string s in prefix)
                base.Add(s);

            base.Add(prop);

            foreach (string s in suffix)
                base.Add(s);
        }
        /// <summary>
        /// The SyncPath-array constructor copies the elements, so changes to the clone leave this
        /// path unchanged.
        /// </summary>
        public SyncPath Clone()
        {
            return new SyncPath(this);
        }
        public static string GetSafeName(string name)
        {
            if (name.IsNull())
                return name;

            return name.ToIdentifier();
        }
        public SyncPath ToXmlPath()
        {
            SyncPath spath = new SyncPath();
            foreach (string nam in this)
                spath.Add(SyncPath.GetSafeName(nam));
            return spath;
        }
        public void Add(SyncPath other)
        {
            base.AddRange(other);
        }
        /// <summary>
        /// Returns null instead of throwing when the index is out of range.
        /// </summary>
        public string GetAt(int idx)
        {
            if (idx < 0 || idx >= this.Count)
                return null;

            return this[idx];
        }
        protected void Load(string pstr, char[] dels)
        {
            // Replaces any existing elements with the split result.
            string[] els = pstr.Split(dels);

            this.Clear();
            foreach (string el in els)
            {
                base.Add(el);
            }
        }
        /// <summary>
        /// Returns a new path without the first element; an empty path gives an empty one.
        /// </summary>
        public SyncPath PopLeft()
        {
            SyncPath path = new SyncPath();
            for (int idx = 1; idx < this.Count; idx++)
            {
                path.Add(this[idx]);
            }
            return path;
        }
        /// <summary>
        /// Copies len elements starting at idx. Out-of-range bounds throw from the list indexer.
        /// </summary>
        public SyncPath Subpath(int idx, int len)
        {
            SyncPath path = new SyncPath();
            for (int ofs = idx; ofs < idx + len; ofs++)
            {
                path.Add(this[ofs]);
            }
            return path;
        }
        public override string ToString()
        {
            return this.ToString('/');
        }
        /// <summary>
        /// Puts the delimiter only between elements, so ["", "x"] joined with '/' gives "/x".
        /// </summary>
        public string ToString(char del)
        {
            StringBuilder tsb = new StringBuilder(64);
            foreach (string nam in this)
            {
                if (tsb.Length > 0)
                    tsb.Append(del);

                tsb.Append(nam);
            }

            return tsb.ToString();
        }
        #endregion
    }
}
