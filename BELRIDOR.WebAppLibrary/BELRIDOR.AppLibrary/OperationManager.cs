/*
 * Keeps the undo and redo history of an Editor as two stacks of Operation objects and moves each
 * operation between them. Work is grouped by BeginOperation and EndOperation: EndOperation runs
 * the open operation, pushes it on the undo stack, empties the redo stack and raises AfterDo. Undo
 * pops from the undo stack and pushes onto the redo stack, and Redo does the reverse. Nested
 * BeginOperation(string) calls share the outer operation through a delay counter, and an exception
 * while running an operation wipes the whole history through Clear.
 */
using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class OperationEventArgs : EventArgs
    {
        public Operation Operation;
        public OperationEventArgs(Operation op) {  Operation = op;  }
    }
    
    public class OperationManager
    {
        OperationEventHandler _afterDo;
        OperationEventHandler _afterRedo;
        OperationEventHandler _afterUndo;
        OperationStack _redoStack;
        OperationStack _undoStack;
        Operation _currentOperation;
        /// <summary>
        /// Set by EndOperation, Redo and Undo while an operation's hooks and body run, and reset to
        /// null afterwards or when the run fails.
        /// </summary>
        Operation _runningOperation;
        Operation _runningRedoOperation;
        Operation _runningUndoOperation;

        Editor _owner;

        public event OperationEventHandler AfterDo
        {
            add { _afterDo += value;  }
            remove { _afterDo -= value; }
        }
        public event OperationEventHandler AfterRedo
        {
            add { _afterRedo += value; }
            remove { _afterRedo -= value; }
        }
        public event OperationEventHandler AfterUndo
        {
            add { _afterUndo += value; }
            remove { _afterUndo -= value; }
        }
        public OperationStack RedoStack { get {  return _redoStack;  } internal set { _redoStack = value;  } }
        public OperationStack UndoStack { get { return _undoStack; }  internal set { _undoStack = value; } }
        public Operation CurrentOperation { get {return _currentOperation;} set {_currentOperation = value;} }
        public Operation RunningOperation { get {return _runningOperation;} set {_runningOperation = value;} }
        public Operation RunningRedoOperation { get {return _runningRedoOperation;} set {_runningRedoOperation = value;} }
        public Operation RunningUndoOperation { get {return _runningUndoOperation;} set {_runningUndoOperation = value;} }
        Editor Owner { get { return _owner; } set { _owner = value; } }

        /// <summary>
        /// Counts BeginOperation(string) calls made while an operation was already open; each
        /// EndOperation call made while it is above zero only decrements it.
        /// </summary>
        int _delayCount;
        int DelayCount { get {return _delayCount;} set {_delayCount=value;} }

        #region Constructors
        public OperationManager(Editor e)
        {
            Owner = e;
            RedoStack = new OperationStack();
            UndoStack = new OperationStack();         
        }
        #endregion
        
        public bool CanRedo 
        { 
            get 
            { 
                return RedoStack.Count > 0; 
            }
        }
        /// <summary>
        /// True only when nothing is redoable and the newest undoable operation is marked
        /// repeatable.
        /// </summary>
        public bool CanRepeat
        {
            get
            {
                return RedoStack.Count == 0 && UndoStack.Count > 0 && UndoStack.Peek().IsRepeatable;
            }
        }
        public bool CanUndo
        { 
            get
            {
                return UndoStack.Count > 0;
            }
        }
        public Operation FirstRedo
        {
            get
            {
                if (RedoStack.Count == 0)
                    return null;
                return RedoStack.Peek();
            }
        }
        public Operation FirstUndo
        {
            get
            {
                if (UndoStack.Count == 0)
                    return null;
                return UndoStack.Peek();
            }
        }
        public OperationStack RedoableOperations
        {
            get
            {
                return RedoStack;
            }
        }
        public OperationStack UndoableOperations
        {
            get
            {
                return UndoStack;
            }
        }

        #region AddOperation
        /// <summary>
        /// Returns the top undo operation only when its IntTag equals tag; an empty undo stack or a
        /// different tag gives null.
        /// </summary>
        public Operation GetTopOperation(int tag)
        {
            if (!CanUndo) return null;
            if (UndoStack.Peek().IntTag == tag)
                {
                    return UndoStack.Peek();
                }
            return null;
        }
        /// <summary>
        /// Records an operation without running it: no Do call, no originator hooks and no AfterDo
        /// event. Pushing it still discards all redo history.
        /// </summary>
        public void AddOperation(Operation op)
        {
            op.OperationManager = this;
            RedoStack.Clear();
            UndoStack.Push(op);
            if (op.ChangeModifiedStatus)
            {
                // A ModifiedStatus of -1 becomes 1 instead of 0; any other value is incremented,
                // e.g. 3 becomes 4.
                if (Owner.ModifiedStatus == -1)
                {
                    Owner.ModifiedStatus = 1;
                }
                else
                {
                    Owner.ModifiedStatus += 1;
                }
            }
        }
        public Operation AddOperation(
            IOperationOriginator oo,
            Change change,
            string name)
        {
            Operation op = new Operation(oo, name);
            op.AddChange(change);
            AddOperation(op);
            return op;
        }
        #endregion

        #region BeginOperation
        /// <summary>
        /// Only one operation can be open at a time, so a second one throws. OperationManager is
        /// assigned before the check, so even a rejected operation is linked to this manager.
        /// </summary>
        public void BeginOperation(Operation op)
        {
            op.OperationManager = this;
            if (CurrentOperation != null)
            {
                throw new Exception();
            }
            CurrentOperation = op;
        }
        /// <summary>
        /// A nested call reuses the open operation. E.g. outer call opens it (count 0), inner call
        /// returns it (count 1), inner EndOperation drops the count to 0 and returns false, outer
        /// EndOperation runs it.
        /// </summary>
        public Operation BeginOperation(string name)
        {
            if (CurrentOperation != null)
            {
                DelayCount += 1;
                return CurrentOperation;
            }
            else
            {
                Operation op = new Operation(name);
                op.Originator = Owner;
                BeginOperation(op);
                return op;
            }
        }
        #endregion

        /// <summary>
        /// Unlike Reset, bumps ModifiedStatus when there was history or an open operation to drop;
        /// with nothing to drop it only zeroes DelayCount.
        /// </summary>
        public void Clear()
        {
            DelayCount = 0;
            if (RedoStack.Count == 0 && UndoStack.Count == 0 && CurrentOperation == null)
            {
                return;
            }
            Owner.ModifiedStatus += 1;
            RedoStack.Clear();
            UndoStack.Clear();
            CurrentOperation = null;
        }
        public void Reset()
        {
            DelayCount = 0;
            RedoStack.Clear();
            UndoStack.Clear();
            CurrentOperation = null;
        }

        #region EndOperation
        /// <summary>
        /// Must be given the current operation, otherwise it throws. Returns false when closing a
        /// nested level or when the operation has no changes, which just closes it; returns true
        /// once the operation has run and been recorded.
        /// </summary>
        public bool EndOperation(Operation op)
        {
            if (op != CurrentOperation)
            {
                throw new Exception();
            }
            if (DelayCount > 0)
            {
                DelayCount -= 1;
                return false;
            }
            if (op.ChangeList.Count == 0)
            {
                CurrentOperation = null;
                return false;
            }
            RunningOperation = op;
            try
            {
                op.Originator.OnBeforeDoOperation(op);
                op.Do();
            }
            catch (Exception)
            {
                // A failed operation discards both stacks and the open operation through Clear
                // before the exception is rethrown.
                RunningOperation = null;
                Clear();
                throw;
            }
            RunningOperation = null;
            RedoStack.Clear();
            UndoStack.Push(op);
            if (op.ChangeModifiedStatus)
            {
                if (Owner.ModifiedStatus == -1)
                {
                    Owner.ModifiedStatus = 1;
                }
                else
                {
                    Owner.ModifiedStatus += 1;
                }
            }
            CurrentOperation = null;
            // The operation is already on the undo stack here, so an exception from
            // OnAfterDoOperation or an AfterDo handler propagates without removing it.
            try
            {
                op.Originator.OnAfterDoOperation(op);
                if (_afterDo != null)
                {
                    _afterDo(this, new OperationEventArgs(op));
                }
            }
            finally
            {
                CurrentOperation = null;
            }
            return true;
        } 
        public bool EndOperation()
        {
            return EndOperation(CurrentOperation);
        }
        #endregion
        
        #region Redo
        /// <summary>
        /// Calls Redo once per count; a count of zero or less does nothing.
        /// </summary>
        public void Redo(int count)
        {
            while (count > 0)
            {
                Redo();
                count--;
            }
        }
        public void Redo()
        {
            Redo(false);
        }
        /// <summary>
        /// With skipDo true the operation still moves to the undo stack and every hook runs, but
        /// op.Redo is not called. Both the do and the redo hooks of the originator run.
        /// </summary>
        public void Redo(bool skipDo)
        {
            Operation op = RedoStack.Pop();
            RunningRedoOperation = op;
            RunningOperation = op;
            try
            {
                op.Originator.OnBeforeDoOperation(op);
                op.Originator.OnBeforeRedoOperation(op);
                if (!skipDo) op.Redo();
            }
            catch (Exception)
            {
                RunningRedoOperation = null;
                RunningOperation = null;
                Clear();
                throw;
            }
            // No -1 special case here, unlike EndOperation: the status is simply incremented.
            if (op.ChangeModifiedStatus) Owner.ModifiedStatus += 1;
            UndoStack.Push(op);
            op.Originator.OnAfterDoOperation(op);
            op.Originator.OnAfterRedoOperation(op);
            if (_afterRedo != null)
            {
                _afterRedo(this, new OperationEventArgs(op));
            }
            RunningRedoOperation = null;
            RunningOperation = null;
        }
        #endregion
        
        #region TryXXX
        /// <summary>
        /// Reports a failure through the owner's UM, naming the operation, and returns false
        /// instead of throwing; returns true even when EndOperation returned false.
        /// </summary>
        public bool TryEndOperationWithUI(Operation op)
        {
            try
            {
                EndOperation(op);
            }
            catch (Exception e)
            {
                Owner.UM.ReportOpenableException("Undoable operation {0}".Fmt(op.Name.Quote()), e);
                return false;
            }
            return true;
        }
        #endregion

        #region Undo
        public void Undo()
        {
            Undo(false);
        }
        /// <summary>
        /// Only the undo hooks run here, not the do hooks. With skipDo true op.Undo is skipped but
        /// the operation still moves to the redo stack.
        /// </summary>
        public void Undo(bool skipDo)
        {
            Operation op = UndoStack.Pop();
            RunningUndoOperation = op;
            RunningOperation = op;
            try
            {
                op.Originator.OnBeforeUndoOperation(op);
                if (!skipDo) op.Undo();
            }
            catch (Exception)
            {
                RunningOperation = null;
                RunningUndoOperation = null;
                Clear();
                throw;
            }
            // The running fields are cleared before the after-undo hook and AfterUndo run, whereas
            // Redo clears them only at its end.
            RunningOperation = null;
            RunningUndoOperation = null;
            if (op.ChangeModifiedStatus) Owner.ModifiedStatus += 1;
            RedoStack.Push(op);
            op.Originator.OnAfterUndoOperation(op);
            if (_afterUndo != null)
            {
                _afterUndo(this, new OperationEventArgs(op));
            }
        }
        public void Undo(int count)
        {
            while (count > 0)
            {
                Undo();
                count--;
            }
        }
        #endregion
    }
}
