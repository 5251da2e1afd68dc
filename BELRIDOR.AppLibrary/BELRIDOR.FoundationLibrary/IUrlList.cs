/*
 * Holds an ordered list of IUrl entries and adds lookup, de-duplication, rebasing, sorting,
 * equality and conversion helpers on top of List. The string-based constructors wrap each string
 * in a new Url. Membership, uniqueness and removal go through the IndexOf declared here, which
 * compares entries with IUrl.Equals. The list round-trips through XML: ToElement writes a UrlList
 * element, and FromElement reads the Url children of a given element.
 */
using System; 
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.FoundationLibrary 
{
  public class IUrlList: List<IUrl>
  {

    public StringList ToFileNameWithoutExtensionStringList()
    {
      var ret = new StringList();
      foreach (var url in this)
      { 
        ret.Add(url.NameWithoutExtension);
      }
      return ret;
    }

    public StringCollection ToFileSystemStringCollection()
    { 
      var ret = new StringCollection();
      foreach (var url in this)
      { 
        ret.Add(url.ToFileSystemPath());
      }
      return ret;
    }

    /// <summary>
    /// The 8 only sets the starting capacity; the list begins empty.
    /// </summary>
    public IUrlList() : base(8) {}

    /// <summary>
    /// Count() walks the sequence once to size the list, and the loop walks it again.
    /// </summary>
    public IUrlList(IEnumerable<string> l) : base(l.Count())
    {
      foreach (var s in l) Add(new Url(s)); 
    }
    public IUrlList(StringCollection l) : base(l.Count) 
    { 
      foreach (var s in l) Add(new Url(s)); 
    }
    /// <summary>
    /// Stores url.ToUrl() rather than the passed instance.
    /// </summary>
    public IUrlList(IUrl url) 
    {
      Add(url.ToUrl());
    }
    public IUrlList(string[] a) : base(a.Length) 
    {
      foreach (var s in a) Add(new Url(s)); 
    }

    /// <summary>
    /// Items are added as they are, with no conversion.
    /// </summary>
    public IUrlList(IEnumerable<IUrl> list) : base(list.Count())
    {
      foreach (var item in list) 
      {
        Add(item);
      }
    }

    public void AddUnique(IUrl url)
    {
      // Equality is IUrl.Equals through the IndexOf below, not reference identity.
      if (IndexOf(url) == -1) Add(url);
    }

    public void AddUniqueOnName(IUrl url)
    {
      // Names are compared ignoring case, and the first match returns without adding.
      foreach (IUrl x in this)
      {
        if (url.Name.EqualsIgnoreCase(x.Name)) return; // if we already on the list, done
      }
      Add(url);
    }

    public bool AllHasExtensionIn(ExtensionList le)
    {
      // An empty list yields true.
      return this.All(p => p.HasExtensionIn(le));
    }

    public bool AllHasExtensionIn(string tmpstr)
    {
      return AllHasExtensionIn(new ExtensionList(tmpstr));
    }

    public bool Contains(IUrl tmpurl)
    {
      // Declared here, it hides List.Contains and goes through the IndexOf below.
      return IndexOf(tmpurl) > -1;
    }

    public IUrl FindFileName(string name)
    {
      foreach (var url in this)
      { 
        // Uses case-sensitive == on Name and returns the first match or null.
        if (url.Name == name)
        {
          return url;
        }
      }
      return null;
    }

    public IUrl FindPrefixerOrEqual(IUrl uf)
    {
      // Two passes make an exact path win over any prefix, whatever their order: with entries a/
      // and a/b and uf = a/b, this returns a/b.
      foreach(IUrl url in this)
      {
        if (url.EqualsPath(uf))
        {
          return url;
        }
      }
      foreach(IUrl url in this)
      {
        if (url.IsPrefixOf(uf))
        {
          return url;
        }
      }
      return null;
    }


    public int IndexOf(IUrl other)
    {
      int i = 0;
      // Linear scan that returns the first index whose entry Equals other, or -1.
      foreach(var url in this)
      {
        if (url.Equals(other)) return i;
        i++;
      }
      return -1;
    } 

    public int IndexOnEqualsPath(IUrl o)
    {
      int i = 0;
      foreach(var url in this)
      {
        if (url.EqualsPath(o)) return i;
        i++;
      }
      return -1;
    }

    public void MakeAbsolute(IUrl parent)
    {
      // Each element is cast to Url, so an IUrl of another type throws InvalidCastException.
      foreach (Url u in this)
      {
        u.MakeAbsolute(parent);
      }
    }

    public void MakeRelative(IUrl parent)
    {
      foreach (Url u in this)
      {
        u.MakeRelative(parent);
      }
    }

    public int RemoveEqual(IUrl other)
    {
      int count = 0;
      // Walking backwards keeps RemoveAt from shifting entries that have not yet been checked.
      // Every equal entry is removed, and the method returns how many there were.
      for (int i = Count - 1; i >= 0; i--)
      {
        var url = this[i];
        if (url.Equals(other))
        {
          RemoveAt(i);
          count++;
        }
      }
      return count;
    }

    public int RemoveEqual(IUrlList other)
    {
      int count = 0;
      foreach (var url in other)
      {
        // Once an entry of other removes its matches, a duplicate of it in other removes nothing
        // more.
        count += RemoveEqual(url);
      }
      return count;
    }

    public void ReplacePrefix(IUrl oldParent, IUrl parent)
    {
      foreach (Url u in this)
      {
        // Rebases each entry: it is made relative to oldParent, then absolute under parent.
        u.MakeRelative(oldParent);
        u.MakeAbsolute(parent);
      }
    }

    public void SortOnName ()
    {
      // List.Sort is unstable, so entries whose names compare equal may change order.
      Sort((a,b) => 
      {
        return String.Compare(a.Name, b.Name, StringComparison.InvariantCultureIgnoreCase);
      }
      );
    }




    public void SortOnTitle ()
    {
      Sort((a,b) => 
      {
        return String.Compare(a.TitleOrNameWithoutExtension, b.TitleOrNameWithoutExtension, StringComparison.InvariantCultureIgnoreCase);
      }
      );
    }

    public void SortOnFileVersion ()
    {
      // The ordering comes entirely from Url.CompareFileVersion.
      Sort((a,b) => 
      {
        return Url.CompareFileVersion(a, b);
      }
      );
    }

    public override bool Equals(object other)
    {
      if (other == null)
      {
        return false;
      }
      IUrlList proc = other as IUrlList;
      if (proc == null)
      {
        return false;
      }

      if (Count != proc.Count)
      {
        return false;
      }
      
      // Order matters: the same entries in a different order are unequal.
      for (int i = 0; i < Count; i++)
      {
        IUrl a = this[i];
        IUrl b = proc[i];
        if (!a.Equals(b))
        {
          return false;
        }

      }
      return true;
    }

    public override int GetHashCode()
    {
      // The hash is built from the newline-joined ToString text.
      return ToString().GetHashCode();
    }


/***********************  Static Functions ******************************/

    public static IUrlList FromElement(XElement root)
    {
      // Only children named Url are read; the root's own name is not checked.
      var p = new IUrlList();
      foreach (var d in root.XElements("Url"))
      {
        p.Add(Url.FromElement(d));
      }
      return p;
    }

    static public IUrlList FromElement(string tmpstr)
    {
      // A string that IsNull accepts gives an empty list; XElement.Parse throws on malformed XML.
      if (tmpstr.IsNull()) return new IUrlList();
      XElement e = XElement.Parse(tmpstr);
      return FromElement(e);
    }

    public XElement ToElement() 
    {
      // Children are written in list order, one element per entry.
      XElement e = new XElement("UrlList");
      foreach(var url in this)
      {
        e.Add(url.ToElement());
      }
      return e;
    }

    public StringList ToFileSystemPathStringList()
    {
      var list = new StringList();
      foreach (IUrl x in this)
      {
        list.Add(x.ToFileSystemPath());
      }
      return list;
    }

    public StringList ToStringList()
    {
      var list = new StringList();
      foreach (IUrl x in this)
      {
        list.Add(x.ToString());
      }
      return list;
    }

    public override string ToString()
    {
      // Gives one line per entry, in list order.
      return ToStringList().ToString(StringParseMethod.Newlines);
    }

  }
}
