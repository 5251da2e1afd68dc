using System.ComponentModel;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Base of the items that lists, trees and property pages bind to: a DependencyObject whose public
	/// properties are reached through sync paths and which tells its bindings when one of them changes.
	/// </summary>
	public class FrameworkPropertyHolder : DependencyObject, IPropertyHolder, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChangedEvent(string propname)
		{
			// Copied first so an unsubscribe between the check and the call cannot null the
			// handler.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propname));
		}

		public virtual object LookupProperty(SyncPath path, bool useDefault)
		{
			// A null value with useDefault gives GetDefault, which is null unless overridden.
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
			// A failed set raises nothing. Only the first path segment is named in the event.
			if (!PropertyBag.SetObjectSyncPath(this, path, value))
				return false;
			RaisePropertyChangedEvent(path[0]);
			return true;
		}

		/// <summary>
		/// Empty hooks; setting and loading need no bracketing here.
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
