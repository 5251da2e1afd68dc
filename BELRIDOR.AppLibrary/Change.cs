/*
 * Describes one reversible edit: subclasses override Do, Undo and the two Post hooks, while the UI
 * values fall back to "..." whenever no preset value has been given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class Change
	{
		public Operation Operation { get; set; }
		public bool Repeatable { get; set; }
		public object PresetOldUIValue { get; set; }
		public object PresetNewUIValue { get; set; }

		public Change()
		{
			// Changes count as repeatable unless a caller clears this flag.
			Repeatable = true;
		}

		public virtual object NewUIValue
		{
			get { return PresetNewUIValue == null ? "..." : PresetNewUIValue; }
		}
		public virtual object OldUIValue
		{
			get { return PresetOldUIValue == null ? "..." : PresetOldUIValue; }
		}

		public virtual void Do() { }
		public virtual void Undo() { }
		public virtual void PostDo() { }
		public virtual void PostUndo() { }
	}
}
