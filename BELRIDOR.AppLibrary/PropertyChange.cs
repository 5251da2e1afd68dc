using System.Collections.Generic;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// An undoable change of one or more sync-path values of a property holder (usually a PropertyBag).
	/// NewBag holds the values the change sets; the values they replace are read on the first Do.
	/// </summary>
	public class PropertyChange : Change
	{
		public IPropertyHolder Holder { get; set; }
		public PropertyBag NewBag { get; private set; }

		// the replaced values, per backend object when the holder is a bag of several objects
		private List<KeyValuePair<IPropertyHolder, PropertyBag>> _mOldValues;

		/// <summary>
		/// Starts the change with one path and its value in NewBag.
		/// </summary>
		public PropertyChange(IPropertyHolder holder, SyncPath path, object value)
		{
			Holder = holder;
			NewBag = new PropertyBag();
			NewBag[path] = value;
		}

		public PropertyChange(IPropertyHolder holder, string path, object value)
			: this(holder, new SyncPath(path), value)
		{
		}

		public override object NewUIValue
		{
			get
			{
				// A preset display value takes precedence over the one derived from the bags.
				if (PresetNewUIValue != null) return PresetNewUIValue;
				return UIValueOf(NewBag);
			}
		}

		public override object OldUIValue
		{
			get
			{
				if (PresetOldUIValue != null) return PresetOldUIValue;
				// Shows "..." before the first Do, or when old values were read from several
				// objects.
				if (_mOldValues == null || _mOldValues.Count != 1) return "...";
				return UIValueOf(_mOldValues[0].Value);
			}
		}

		public override void Do()
		{
			// Old values are read only on the first Do, so a redo after Undo reapplies NewBag
			// without re-reading the restored values.
			if (_mOldValues == null)
			{
				_mOldValues = new List<KeyValuePair<IPropertyHolder, PropertyBag>>();
				foreach (IPropertyHolder h in EnumerateTargets())
				{
					var old = new PropertyBag();
					foreach (SyncPath p in NewBag.Paths)
					{
						old[p] = h.LookupProperty(p, false);
					}
					_mOldValues.Add(new KeyValuePair<IPropertyHolder, PropertyBag>(h, old));
				}
			}
			// NewBag is applied to the holder as a whole, even when old values were read object by
			// object.
			Apply(Holder, NewBag);
		}

		public override void Undo()
		{
			// Undo before any Do has nothing to restore.
			if (_mOldValues == null)
				return;
			// All per-object restores run inside one BeginSet/EndSet pair of the holder.
			Holder.BeginSet();
			try
			{
				foreach (var old in _mOldValues)
				{
					Apply(old.Key, old.Value);
				}
				var bag = Holder as PropertyBag;
				// When values went back through per-object bags, the holder bag reloads the
				// bindings of the changed paths.
				if (bag != null && _mOldValues.Any(p => p.Key != Holder))
				{
					bag.ReloadBindings(NewBag.Paths.Select(p => p.ToString()).ToArray());
				}
			}
			finally
			{
				Holder.EndSet();
			}
		}

		// a bag of several objects is undone object by object, so that each gets its own value back
		private IEnumerable<IPropertyHolder> EnumerateTargets()
		{
			var bag = Holder as PropertyBag;
			if (bag != null && bag.Backend.ContainsMoreThanOne())
			{
				foreach (object b in bag.Backend)
				{
					// Each backend object is wrapped in a bag of its own, so it keeps its own old
					// value.
					yield return new PropertyBag(b);
				}
				yield break;
			}
			yield return Holder;
		}

		private static void Apply(IPropertyHolder holder, PropertyBag values)
		{
			holder.BeginSet();
			try
			{
				foreach (SyncPath p in values.Paths.ToArray())
				{
					holder.SetProperty(p, values[p]);
				}
			}
			finally
			{
				holder.EndSet();
			}
		}

		private static object UIValueOf(PropertyBag bag)
		{
			var paths = bag.Paths.ToArray();
			// Only a change of exactly one path has a display value; any other shows "...".
			if (paths.Length != 1) return "...";
			return Value.GetStringValue(bag[paths[0]], "");
		}
	}
}
