using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Base of the objects that stand for a selection or a document in the property pages:
	/// a sync path names one of their public properties, and a subclass may handle other paths itself.
	/// </summary>
	public class PropertyHolder : IPropertyHolder
	{
		/// <summary>
		/// A null result counts as unset: with useDefault the default replaces it, so a stored null
		/// cannot be told from a missing value.
		/// </summary>
		public virtual object LookupProperty(SyncPath path, bool useDefault)
		{
			object r = PropertyBag.LookupObjectSyncPath(this, path);
			if (r == null && useDefault)
				return GetDefault(path);
			return r;
		}

		public virtual object GetDefault(SyncPath path)
		{
			return null;
		}

		public virtual bool SetProperty(SyncPath path, object value)
		{
			return PropertyBag.SetObjectSyncPath(this, path, value);
		}

		/// <summary>
		/// BeginSet through EndLoad do nothing here; callers such as PropertyChange bracket sets
		/// with them anyway.
		/// </summary>
		public void BeginSet()
		{
		}

		public void EndSet()
		{
		}

		public void BeginLoad()
		{
		}

		public void EndLoad()
		{
		}
	}
}
