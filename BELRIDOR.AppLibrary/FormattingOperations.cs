/*
 * Groups Change objects into one undoable step that an OperationManager commits through Run or
 * TryRunWithUI. Do calls each change's Do and then, in a second pass, each PostDo, both in list
 * order; Undo runs both passes in reverse order. The reverse order reverts later changes before
 * the earlier ones they were applied on top of. DoAction and UndoAction are raised after their
 * passes finish. NewUIValue and OldUIValue give display summaries of the step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Collections;
using BELRIDOR.FoundationLibrary;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Automation;

namespace BELRIDOR.AppLibrary
	{
	public class Operation
		{
		public event EventHandler DoAction;
		public event EventHandler UndoAction;
		public List<Change> ChangeList { get; private set; }
		public string Name { get; set; }
		public OperationManager OperationManager { get; set; }
		public IOperationOriginator Originator { get; set; }
		public object SourceControl { get; set; }
		public object Tag { get; set; }
		public object SelectionAfterDo { get; set; }
		public object SelectionAfterUndo { get; set; }
		public bool ChangeModifiedStatus { get; set; }

		/// <summary>
		/// Yields null unless Tag holds a boxed int.
		/// </summary>
		public int? IntTag { get { return Tag is int ? (int)Tag : default(int?); } }
		public Change FirstChange 
			{
			get
				{
				if (ChangeList.Count == 0) return null;
				return ChangeList[0];
				}
			}
		public PropertyChange FirstPropertyChange { get { return FirstChange as PropertyChange; } }

		/// <summary>
		/// An operation with no changes counts as repeatable.
		/// </summary>
		public bool IsRepeatable
			{
			get
				{
				foreach (var change in ChangeList)
					{
					if (!change.Repeatable) return false;
					}
				return true;
				}
			}
		public Change LastChange
			{
			get
				{
				if (ChangeList.Count == 0) return null;
				return ChangeList[ChangeList.Count - 1];
				}
			}

		/// <summary>
		/// Returns "" with no changes and "..." with several; only a single-change operation shows
		/// a real value.
		/// </summary>
		public object NewUIValue
			{
			get
				{
				if (ChangeList.Count == 0) return "";
				if (ChangeList.Count > 1) return "...";
				return FirstChange.NewUIValue;
				}
			}
		public object OldUIValue
			{
			get
				{
				if (ChangeList.Count == 0) return "";
				if (ChangeList.Count > 1) return "...";
				return FirstChange.OldUIValue;
				}
			}

		public Operation()
			{
			ChangeList = new List<Change>();
			// New operations mark the document's modified status unless a caller turns this off.
			ChangeModifiedStatus = true;
			}
		public Operation(string name)
			: this()
			{
			// A null name leaves Name at its default.
			if (name != null) Name = name;
			}
		public Operation(IOperationOriginator o, string name)
			: this()
			{
			Originator = o;
			if (name != null) Name = name;
			}
		public virtual void AddChange(Action doAction, Action undoAction)
			{
			var c = new ActionChange(doAction, undoAction);
			AddChange(c);
			}
		public virtual void AddPropertyChange(IPropertyHolder src, string path, object value)
			{
			var change = new PropertyChange(src, path, value);
			AddChange(change);
			}

		public virtual void AddChange(Change change)
			{
			ChangeList.Add(change);
			// Each added change gets a back-reference to this operation.
			change.Operation = this;
			}
		public virtual void AddChanges(IEnumerable<Change> list)
			{
			foreach (var i in list)
				{
				AddChange(i);
				}
			}
		public virtual void Do()
			{
			foreach (var i in ChangeList)
				{
				i.Do();
				}

			foreach (Change i in ChangeList)
				{
				i.PostDo();
				}
			if (DoAction != null)
				{
				DoAction(this, new EventArgs());
				}
			}

		/// <summary>
		/// Redo simply replays Do, so an override of Do also changes what Redo does.
		/// </summary>
		public virtual void Redo()
			{
			Do();
			}
		
		public void Run()
			{
			// OperationManager must be assigned before Run or TryRunWithUI is called, since both
			// hand the operation to it.
			OperationManager.EndOperation(this);
			}
		public bool TryRunWithUI()
			{
			return OperationManager.TryEndOperationWithUI(this);
			}

		public virtual void Undo()
			{
			// Walks backward from the last change to the first, e.g. changes A, B, C are undone as
			// C, B, A.
			for (int i = ChangeList.Count - 1; i >= 0; i--)
				{
				Change j = ChangeList[i];
				j.Undo();
				}

			for (int i = ChangeList.Count - 1; i >= 0; i--)
				{
				Change j = ChangeList[i];
				j.PostUndo();
				}

			if (UndoAction != null)
				{
				UndoAction(this, new EventArgs());
				}
			}
		}
	}
