/*
 * Extends List<IUrl> with value equality, adds that skip duplicates, lookups by equality, path,
 * name or prefix, bulk path rewriting, sorting, and conversion to string lists and XML. Equals
 * compares the lists element by element in order, and GetHashCode hashes the newline-joined text
 * form. Every lookup and removal is a linear scan. MakeAbsolute, MakeRelative and ReplacePrefix
 * cast each element to Url and call its own methods. FromElement reads child elements named Url,
 * and ToElement wraps each url's element in a UrlList element.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;


namespace BELRIDOR.FoundationLibrary
{
	//------------------------------------------------------------------
	/// <summary>
	/// A list of IUrl objects that can be searched, sorted and stored as XML.
	/// </summary>
	public class IUrlList : System.Collections.Generic.List<IUrl>
	{
		public override bool Equals(object other)
		{
			if (other == null) return false;
			IUrlList o = other as IUrlList;
			if (o == null) return false;
			if (Count != o.Count) return false;

			// Order matters, so [a, b] does not equal [b, a] even though both lists hold the same
			// urls.
			for (int i = 0; i < Count; i++)
			{
				IUrl x = this[i];
				IUrl y = o[i];

				if (!x.Equals(y)) return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// Hashes the newline-joined url strings, so equal lists hash alike as long as equal
			// urls produce the same ToString text.
			return ToString().GetHashCode();
		}

		public StringList ToFileNameWithoutExtensionStringList()
		{
			StringList list = new StringList();
			foreach (IUrl url in this)
			{
				list.Add(url.NameWithoutExtension);
			}
			return list;
		}

		public IUrlList()
			: base(8)
		{
		}

		/// <summary>
		/// Enumerates the source twice: once in Count() for the capacity and once to copy the
		/// strings into Url objects.
		/// </summary>
		public IUrlList(IEnumerable<string> l)
			: base(l.Count())
		{
			foreach (string s in l)
			{
				Add(new Url(s));
			}
		}

		public IUrlList(IUrl url)
			: base()
		{
			// Stores the result of url.ToUrl(), while the IEnumerable<IUrl> constructor adds its
			// items as given.
			Add(url.ToUrl());
		}

		public IUrlList(string[] a)
			: base(a.Length)
		{
			foreach (string s in a)
			{
				Add(new Url(s));
			}
		}

		public IUrlList(IEnumerable<IUrl> list)
			: base(list.Count())
		{
			foreach (IUrl s in list)
			{
				Add(s);
			}
		}

		public void AddUnique(IUrl url)
		{
			// Duplicates are judged by IUrl.Equals through IndexOf; AddUniqueOnName checks only
			// Name, ignoring case.
			if (IndexOf(url) == -1)
			{
				base.Add(url);
			}
		}

		public void AddUniqueOnName(IUrl url)
		{
			foreach (IUrl u in this)
			{
				if (url.Name.EqualsIgnoreCase(u.Name))
				{
					return;
				}
			}

			base.Add(url);			
		}

		public bool AllHasExtensionIn(ExtensionList le)
		{
			// Returns true for an empty list.
			return this.All(p => p.HasExtensionIn(le));
		}

		public bool AllHasExtensionIn(string tmpstr)
		{
			return AllHasExtensionIn(new ExtensionList(tmpstr));
		}

		public bool Contains(IUrl tmpurl)
		{
			return IndexOf(tmpurl) > -1;
		}

		public IUrl FindFileName(string name)
		{
			foreach (IUrl uf in this)
			{
				// Name is compared case-sensitively here, unlike in AddUniqueOnName.
				if (uf.Name == name)
				{
					return uf;
				}
			}

			return null;
		}

		public IUrl FindPrefixerOrEqual(IUrl uf)
		{
			// Makes two passes so an exact path match wins over an earlier element that is only a
			// prefix: with [/a, /a/b] and /a/b, this pass returns /a/b, not /a.
			foreach (IUrl ufold in this)
			{
				if (ufold.EqualsPath(uf))
				{
					return ufold;
				}
			}

			foreach (IUrl ufold in this)
			{
				if (ufold.IsPrefixOf(uf))
				{
					return ufold;
				}
			}

			return null;
		}

		public int IndexOf(IUrl other)
		{
			int index = 0;
			foreach (IUrl u in this)
			{
				if (u.Equals(other))
				{
					return index;
				}

				index++;
			}

			return -1;
		}

		public int IndexOnEqualsPath(IUrl o)
		{
			int index = 0;
			foreach (IUrl u in this)
			{
				if (u.EqualsPath(o))
				{
					return index;
				}

				index++;
			}

			return -1;
		}

		public void MakeAbsolute(IUrl parent)
		{
			foreach (IUrl url in this)
			{
				((Url)url).MakeAbsolute(parent);
			}
		}

		public void MakeRelative(IUrl parent)
		{
			foreach (IUrl url in this)
			{
				((Url)url).MakeRelative(parent);
			}
		}

		public int RemoveEqual(IUrl other)
		{
			int cnt = 0;
			// Walks backwards so RemoveAt does not shift elements still to be checked; each equal
			// copy is removed and counted.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				IUrl u = this[i];
				if (u.Equals(other))
				{
					RemoveAt(i);
					cnt++;
				}
			}

			return cnt;
		}

		public int RemoveEqual(IUrlList other)
		{
			int cnt = 0;
			foreach (IUrl url in other)
			{
				// Adds up the removals for each url in other; a url listed twice in other removes
				// nothing the second time.
				cnt += RemoveEqual(url);
			}

			return cnt;
		}

		public void ReplacePrefix(IUrl oldParent, IUrl parent)
		{
			// Each url is first made relative to the old parent and then made absolute against the
			// new one, so the two calls must run in this order.
			foreach (IUrl url in this)
			{
				((Url)url).MakeRelative(oldParent);
				((Url)url).MakeAbsolute(parent);
			}
		}

		public void SortOnName()
		{
			// Sorts by Name with an ordinal comparison that ignores case.
			base.Sort((a,b) => string.Compare(a.Name,b.Name,StringComparison.OrdinalIgnoreCase));
		}

		public void SortOnTitle()
		{
			base.Sort((a, b) => string.Compare(a.TitleOrNameWithoutExtension, b.TitleOrNameWithoutExtension, StringComparison.OrdinalIgnoreCase));
		}

		public static IUrlList FromElement(XElement root)
		{
			IUrlList list = new IUrlList();
			foreach (XElement e in root.XElements("Url"))
			{
				list.Add(Url.FromElement(e));
			}
			return list;
		}
		
		public static IUrlList FromElement(string tmpstr)
		{
			// When IsNull is true the string is not parsed, and an empty list is returned;
			// otherwise XElement.Parse throws on malformed XML.
			if (tmpstr.IsNull())
			{
				return new IUrlList();
			}

			XElement list = XElement.Parse(tmpstr);
			return FromElement(list);
		}

		public XElement ToElement()
		{
			// FromElement looks only for child elements named Url, so it reads this output back
			// only if each url's ToElement writes such an element.
			XElement list = new XElement("UrlList");
			foreach (IUrl url in this)
			{
				list.Add(url.ToElement());
			}
			return list;
		}

		public StringList ToFileSystemPathStringList()
		{
			StringList list = new StringList();
			foreach (IUrl url in this)
			{
				list.Add(url.ToFileSystemPath());
			}
			return list;
		}

		public StringList ToStringList()
		{
			StringList list = new StringList();
			foreach (IUrl url in this)
			{
				list.Add(url.ToString());
			}
			return list;
		}

		public override string  ToString()
		{
			// Joins the urls' ToString values with newlines, giving the text that GetHashCode
			// hashes.
			return ToStringList().ToString(StringParseMethod.Newlines);
		}
	}
}
