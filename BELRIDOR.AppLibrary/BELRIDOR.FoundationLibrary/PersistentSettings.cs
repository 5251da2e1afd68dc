/*
 * Reads and writes typed settings under a base path. Each call appends its key to BasePath and
 * goes to Registry.Shared when UseRegistry is set, otherwise to PersistentStorage.Shared. Values
 * are always stored as strings, formatted and parsed with the Value helpers. Single strings pass
 * through CryptoHelper when one is set, and list methods throw NotImplementedException in that
 * case. Because the shared stores are used, Reset and Save act on the whole store, not only this
 * instance's path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Windows;

namespace BELRIDOR.FoundationLibrary
{
	public class PersistentSettings : Controller
	{
		private static PersistentSettings _smShared;
		private static PersistentSettings _smSharedUserStore;

		public bool UseRegistry { get; set; }
		protected Registry Registry { get; set; }
		protected PersistentStorage Storage { get; set; }
		protected SyncPath BasePath { get; set; }

		internal ICryptoHelper CryptoHelper { get; set; }

		/// <summary>
		/// Created on first access at RegistryRoot + RegistryVersion, with no CryptoHelper, so
		/// values are stored as given.
		/// </summary>
		public static PersistentSettings Shared
		{
			get
			{
				
				if (_smShared == null)
				{
				
					_smShared = new PersistentSettings(GlobalVariables.RegistryRoot + GlobalVariables.RegistryVersion);
				}

				return _smShared;
			}
		}
		/// <summary>
		/// Uses the same base path as Shared, so it reads and writes the same keys, but values are
		/// encrypted and decrypted with DataProtector.UserStore.
		/// </summary>
		public static PersistentSettings SharedUserStore
		{
			get
			{
				if (_smSharedUserStore == null)
				{
					_smSharedUserStore = new PersistentSettings(GlobalVariables.RegistryRoot + GlobalVariables.RegistryVersion);
					_smSharedUserStore.CryptoHelper = DataProtector.UserStore;
				}

				return _smSharedUserStore;
			}
		}
		
		public PersistentSettings(string basepath) : this(new SyncPath(basepath)) { }
		public PersistentSettings(SyncPath basepath)
		{
			BasePath = basepath;
		}
		/// <summary>
		/// The child's keys live under the parent's BasePath followed by basepath.
		/// </summary>
		public PersistentSettings(PersistentSettings parent, string basepath)
		{
			SyncPath subpath = parent.BasePath.Clone();
			subpath.Add(new SyncPath(basepath));
			BasePath = subpath;
		}
		public void Reset()
		{
			if (UseRegistry)
			{
				Registry.Shared.Reset();
			}
			else
			{
				PersistentStorage.Shared.Reset();
			}
		}
		/// <summary>
		/// Does nothing when UseRegistry is set; otherwise it writes the whole shared XML store.
		/// </summary>
		public void Save()
		{
			if (UseRegistry)
			{
				return;
			}
			else
			{
				PersistentStorage.Shared.Save();
			}
		}

		/// <summary>
		/// The CryptoHelper check runs only after the store has been read, so a protected instance
		/// reads but never returns a list.
		/// </summary>
		public StringList GetStringList(string pstr)
		{
			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));

			StringList sl = new StringList();
			if (UseRegistry)
			{
				sl = Registry.Shared.GetStringList(basepath);
			}
			else
			{
				sl = PersistentStorage.Shared.GetStringList(basepath);
			}

			if (CryptoHelper != null)
			{
				throw new NotImplementedException("Protected Storage of string lists");
			}

			return sl;
		}

		public IUrlList GetUrlList(string pstr)
		{
			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));
			string r;
			if (UseRegistry)
			{
				r = Registry.Shared.GetString(basepath, "");
			}
			else
			{
				r = PersistentStorage.Shared.GetString(basepath, "");
			}

			if (CryptoHelper != null)
			{
				throw new NotImplementedException("Protected Storage of IUrl lists");
			}
			return IUrlList.FromElement(r);
		}

		/// <summary>
		/// Parses one pipe-separated string, treating each part as a name of T with case ignored. A
		/// part that is not a name of T makes Enum.Parse throw here, unlike in GetEnum.
		/// </summary>
		public IEnumerable<T> GetEnumList<T>(string pstr) where T : struct
		{
			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));

			string r;
			if (UseRegistry)
			{
				r = Registry.Shared.GetString(basepath, "");
			}
			else
			{
				r = PersistentStorage.Shared.GetString(basepath, "");
			}

			if (CryptoHelper != null)
			{
				throw new NotImplementedException("Protected Storage of T lists");
			}

			StringList sl = new StringList(r, StringParseMethod.Pipe);
			List<T> list = new List<T>();
			foreach (string s in sl)
			{
				list.Add((T)Enum.Parse(typeof(T), s, true));
			}
			return list;
		}
		/// <summary>
		/// Returns defvalue both for a missing key and for text that does not parse as T. Because
		/// case is ignored, stored "green" yields Green for an enum with that member.
		/// </summary>
		public T GetEnum<T>(string path, T defvalue) where T : struct
		{
			string r = GetString(path, null);
			if (r == null)
			{ return defvalue; }

			try
			{
				return (T)Enum.Parse(typeof(T), r, true);
			}
			catch (Exception)
			{ return defvalue; }
		}
		/// <summary>
		/// Same as GetEnum, but a missing or unparsable value gives null, so the caller can tell it
		/// apart from a real value.
		/// </summary>
		public T? TryGetEnum<T>(string path) where T : struct
		{
			string r = GetString(path, null);
			if (r == null)
			{ return null; }

			try
			{
				return (T)Enum.Parse(typeof(T), r, true);
			}
			catch (Exception)
			{ return null; }
		}
		
		
		private string Encrypt(string s)
		{
			if (CryptoHelper == null)
			{ return s; }
			return CryptoHelper.EncryptToBase64(s);
		}
		private string Descrypt(string s)
		{
			if (CryptoHelper == null)
			{ return s; }
			return CryptoHelper.DecryptFromBase64(s);
		}

		/// <summary>
		/// A missing entry returns defvalue as is, without decryption. A found value is decrypted
		/// when CryptoHelper is set.
		/// </summary>
		public string GetString(string pstr, string defvalue = null)
		{
			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));

			string s = null;

			
			if (UseRegistry)
			{ s = Registry.Shared.GetString(basepath, (string)null); }
			else
			{ s = PersistentStorage.Shared.GetString(basepath, (string)null); }

			if (s == null)
			{ return defvalue; }
			return Descrypt(s);
		}
		/// <summary>
		/// All scalar overloads end here: val becomes a string, is encrypted when CryptoHelper is
		/// set, and is written to the selected store.
		/// </summary>
		public void Set(string pstr, object val)
		{
			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));

			string S = Value.GetStringValue(val);
			{
				string S2 = Encrypt(S);
				if (UseRegistry)
				{ Registry.Shared.Set(basepath, S2 as string); return; }
				PersistentStorage.Shared.Set(basepath, S2 as string);
			}
		}
		public void Set(string pstr, IEnumerable<string> list)
		{
			StringList sl = new StringList(list);

			if (CryptoHelper != null)
			{
				throw new NotImplementedException("Protected Storage of string lists");
			}

			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));


			if (UseRegistry)
			{
				Registry.Shared.Set(basepath, sl);
				return;
			}
			PersistentStorage.Shared.Set(basepath, sl);

		}
		public void Set(string pstr, IEnumerable<IUrl> list)
		{
			IUrlList sl = new IUrlList(list);

			if (CryptoHelper != null)
			{
				throw new NotImplementedException("Protected Storage of IUrl lists");
			}

			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));


			if (UseRegistry)
			{
				Registry.Shared.Set(basepath, Value.GetStringValue(sl.ToElement(), null));
				return;
			}
			PersistentStorage.Shared.Set(basepath, Value.GetStringValue(sl.ToElement(), null));

		}
		/// <summary>
		/// Writes enum names joined by pipes, the form GetEnumList parses back.
		/// </summary>
		public void SetEnumList<T>(string pstr, IEnumerable<T> list) where T : struct
		{
			if (CryptoHelper != null)
			{
				throw new NotImplementedException("Protected Storage of T lists");
			}
			SyncPath basepath = new SyncPath(BasePath);
			basepath.Add(new SyncPath(pstr));

			StringList sl = new StringList(StringParseMethod.Pipe);
			foreach (T v in list)
			{
				sl.Add(v.ToString());
			}

			string s = sl.ToString();

			if (UseRegistry)
			{
				Registry.Shared.Set(basepath, s);
				return;
			}

			PersistentStorage.Shared.Set(basepath, s);

		}
		public int GetInt(string pstr, int defvalue)
		{
			string r = GetString(pstr, null);
			return Value.GetIntValue(r, defvalue);
		}
		
		/// <summary>
		/// The string argument resolves to the object overload of Set, so the value is handled like
		/// any other scalar.
		/// </summary>
		public void Set(string pstr, int defvalue)
		{
			Set(pstr, Value.GetStringValue(defvalue));
		}

		public bool GetBool(string pstr, bool defvalue)
		{
			string r = GetString(pstr, null);
			return Value.GetBoolValue(r, defvalue);
		}
		/// <summary>
		/// Null only when nothing is stored; a stored value that is not a boolean reads as false.
		/// </summary>
		public bool? GetNullableBool(string pstr)
		{
			string r = GetString(pstr, null);
			if (r.IsNull())
			{
				return null;
			}
			return Value.GetBoolValue(r, false);
		}
		
		public void Set(string pstr, bool defvalue)
		{
			Set(pstr, Value.GetStringValue(defvalue));
		}
		public void Set(string pstr, bool? defvalue)
		{
			if (!defvalue.HasValue)
			{
				// The cast selects the object overload; a bare null would be ambiguous among the
				// object and list overloads.
				Set(pstr, (object)null);
				return;
			}
			Set(pstr, Value.GetStringValue(defvalue.Value));
		}

		/// <summary>
		/// Null when missing; unparsable text gives 0.
		/// </summary>
		public double? GetDouble(string pstr)
		{
			string r = GetString(pstr, null);
			if (r == null)
			{ return null;  }
			return Value.GetDoubleValue(r, 0);
		}
		public double GetDouble(string pstr, double defvalue)
		{
			string r = GetString(pstr, null);
			return Value.GetDoubleValue(r, defvalue);
		}
		
		public void Set(string pstr, double defvalue)
		{
			Set(pstr, Value.GetStringValue(defvalue));
		}
		
		

		public float GetFloat(string pstr, float defvalue)
		{
			string r = GetString(pstr, null);
			return Value.GetFloatValue(r, defvalue);
		}
		public void Set(string pstr, float defvalue)
		{
			Set(pstr, Value.GetStringValue(defvalue));
		}

		public DateTime? GetDateTime(string pstr)
		{
			string r = GetString(pstr, null);
			return Value.GetDateTimeValue(r);
		}
		public DateTime GetDateTime(string pstr, DateTime defvalue)
		{
			string r = GetString(pstr, null);
			return Value.GetDateTimeValue(r, defvalue);
		}
		public void Set(string pstr, DateTime defvalue)
		{
			Set(pstr, Value.GetStringValue(defvalue));
		}
		public override string ToString()
		{
			string b = base.ToString();
			return b + "=" + BasePath;
		}
	}
}
