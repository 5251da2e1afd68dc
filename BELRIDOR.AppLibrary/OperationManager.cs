/*
 * Keeps the undo and redo history for an Editor. Changes are grouped into an Operation between
 * BeginOperation and EndOperation. EndOperation runs the operation, pushes it onto UndoStack and
 * clears RedoStack. Undo and Redo move operations between the two stacks, call the originator's
 * before and after hooks, and raise the matching event. Recorded operations with
 * ChangeModifiedStatus raise the owner's ModifiedStatus. An exception while doing, undoing or
 * redoing clears the whole history before it is rethrown.
 */
namespace BELRIDOR.AppLibrary
{
using System;
using BELRIDOR.FoundationLibrary;
using Ionic.Zip;

    public class OperationManager {
        public event OperationEventHandler AfterDo;
        public event OperationEventHandler AfterRedo;
        public event OperationEventHandler AfterUndo;
        public OperationStack RedoStack {get;internal set;}
        public OperationStack UndoStack {get;internal set;}
        public Operation CurrentOperation {get;set;}
        public Operation RunningOperation {get;set;}
        public Operation RunningRedoOperation {get;set;}
        public Operation RunningUndoOperation {get;set;}
        Editor Owner{get;set;}
        /// <summary>
        /// Counts the nested BeginOperation(string) calls that were folded into the open operation.
        /// For example, Begin, Begin, End, End: the first End lowers the count from 1 to 0 and
        /// returns false, and the second End runs the operation.
        /// </summary>
        int DelayCount {get;set;}

        public bool CanRedo {
            get {
                return RedoStack.Count > 0;
            }
        }

        /// <summary>
        /// True only when nothing can be redone and the top undo entry is marked repeatable.
        /// </summary>
        public bool CanRepeat {
            get {
                return RedoStack.Count==0 && UndoStack.Count>0 && UndoStack.Peek().IsRepeatable;
            }
        }

        public bool CanUndo {
            get {
                return UndoStack.Count > 0;
            }
        }

        public Operation FirstRedo {
            get {
                if(RedoStack.Count==0) {
                    return null;
                }

                return RedoStack.Peek();
            }
        }

        public Operation FirstUndo {
            get {
                if(UndoStack.Count==0) {
                    return null;
                }

                return UndoStack.Peek();
            }
        }

        public OperationStack RedoableOperations {
            get {
                return RedoStack;
            }
        }

        public OperationStack UndoableOperations {
            get {
                return UndoStack;
            }
        }

        public OperationManager(Editor e)  {
            Owner=e;
            RedoStack=new OperationStack();
            UndoStack=new OperationStack();
        }


        /// <summary>
        /// Only the top of the undo stack is checked; a deeper operation with the tag returns null.
        /// </summary>
        public Operation GetTopOperation(int tag) {
            if(!CanUndo) {
                return null;
            }

            if(UndoStack.Peek().IntTag==tag) {
                return UndoStack.Peek();
            }

            return null;
        }


        /// <summary>
        /// Records an operation without running it: no Do call, no originator hooks and no AfterDo
        /// event, unlike EndOperation.
        /// </summary>
        public void AddOperation(Operation op) {
            op.OperationManager=this;
            RedoStack.Clear();

            UndoStack.Push(op);

            // the following is tricky: 
            // if the file is just loaded (ModifiedStatus=0) and new editor has
            // userinitiated change of 10 (skip 9 numbers), modifiedstate==-1
            // and needs to be corrected...
            if(op.ChangeModifiedStatus) {
                if(Owner.ModifiedStatus==-1) {
                    Owner.ModifiedStatus=1;
                } else {
                    Owner.ModifiedStatus++;
                }
            }
        }

        public Operation AddOperation(IOperationOriginator oo, Change change, string name)  {
        Operation op = new Operation(oo, name);
            op.AddChange(change);
            AddOperation(op);
            return op;
        }

        /// <summary>
        /// Throws if an operation is already open. The manager is set on op before that check.
        /// </summary>
        public void BeginOperation(Operation op) {
            op.OperationManager=this;

            // can't nest operations
            if(CurrentOperation!=null) {
                throw new Exception();
            }

            CurrentOperation=op;
        }


        /// <summary>
        /// Unlike BeginOperation(Operation), nesting does not throw. It returns the open operation,
        /// so the new name is ignored, and it raises DelayCount.
        /// </summary>
        public Operation BeginOperation(string name)  {
            // special case: silently enlarge scope
            if(CurrentOperation!=null) {
                DelayCount++;
                return CurrentOperation;
            }

            Operation op = new Operation(name);
            op.Originator=Owner;
            BeginOperation(op);
            return op;
        }

        /// <summary>
        /// Raises ModifiedStatus only when there was something to clear. Reset empties the same
        /// state but never touches ModifiedStatus.
        /// </summary>
        public void Clear()  {
            DelayCount=0;

            // do not repost the pointless empty clear indication
            if(  RedoStack.Count==0 &&
                UndoStack.Count==0 &&
                CurrentOperation==null) {

                return;
            }

            Owner.ModifiedStatus++;

            RedoStack.Clear();
            UndoStack.Clear();
            CurrentOperation=null;
        }

        public void Reset() {
            DelayCount=0;

            RedoStack.Clear();
            UndoStack.Clear();
            CurrentOperation=null;
        }

        /// <summary>
        /// Throws unless op is the open operation. Returns true only when the operation was run and
        /// recorded, and false when the end was delayed or the operation was empty.
        /// </summary>
        public bool EndOperation(Operation op)  {
            if(op!=CurrentOperation) {
                throw new Exception();
            }

            if(DelayCount>0) {
                DelayCount--;
                return false;
            }

            // empty operation means end only without calling do

            // added this because empty history entries would
            // result otherwise
            if(op.ChangeList.Count==0) {
                // An empty operation is closed without calling Do and without adding a history
                // entry.
                CurrentOperation=null;
                return false;
            }

            RunningOperation=op;
            try {
                op.Originator.OnBeforeDoOperation(op);

                // do and Current has to be set to null before the
                // notification otherwise response code called during
                // notification cannot do new operations
                op.Do();
            } catch(Exception) {
                // On failure the whole history is dropped. Clear also resets DelayCount, closes
                // the operation and raises ModifiedStatus before the exception is rethrown.
                RunningOperation=null;
                Clear();
                throw;
            }

            RunningOperation=null;
            RedoStack.Clear();
            UndoStack.Push(op);

            // the following is tricky: 
            // if the file is just loaded (ModifiedStatus=0) and new editor has
            // userinitiated change of 10 (skip 9 numbers), modifiedstate==-1
            // and needs to be corrected...
            if(op.ChangeModifiedStatus) {
                if(Owner.ModifiedStatus==-1) {
                    Owner.ModifiedStatus=1;
                } else {
                    Owner.ModifiedStatus++;
                }
            }

            // move currentOperation to null preventively in case excepts
            CurrentOperation=null;
            // By this point op is already on the undo stack. DynamicInvoke calls handlers
            // late-bound, so an exception from a handler arrives wrapped in a
            // TargetInvocationException; the finally block still leaves no operation open.
            try {
                op.Originator.OnAfterDoOperation(op);

                // ignore result value
                if(AfterDo!=null)   // Event-Sink-Timing-Bug
                AfterDo.DynamicInvoke(this, new OperationEventArgs(op));
            } finally {
                CurrentOperation=null;
            }

            return true;
        }

        public bool EndOperation()  {
            return EndOperation(CurrentOperation);
        }
        
        public void Redo(int count) {
            for(;count>0;count--) {
                Redo();
            }
        }

         public void Redo()  {
            Redo(false);
        }

        /// <summary>
        /// With skipDo, the hooks and events run and the operation moves to the undo stack, but
        /// op.Redo is not called. Both the do and the redo hooks are called, so originators also
        /// see a redo as a do.
        /// </summary>
        public void Redo(bool skipDo)  {
        Operation op;

            op=RedoStack.Pop();

            RunningRedoOperation=op;
            RunningOperation=op;
            try {
                op.Originator.OnBeforeDoOperation(op);
                op.Originator.OnBeforeRedoOperation(op);
                if(!skipDo) {
                    op.Redo();
                }
            } catch(Exception) {
                RunningRedoOperation=null;
                RunningOperation=null;
                Clear();
                throw;
            }

            // Unlike EndOperation, there is no special case for -1 here; the status is simply
            // increased.
            if(op.ChangeModifiedStatus) {
                Owner.ModifiedStatus++;
            }

            UndoStack.Push(op);

            op.Originator.OnAfterDoOperation(op);
            op.Originator.OnAfterRedoOperation(op);

            if(AfterRedo!=null)   // Event-Sink-Timing-Bug
            AfterRedo.DynamicInvoke(this, new OperationEventArgs(op));

           // The running markers stay set while the hooks and AfterRedo run, unlike Undo, which
           // clears them first.
           RunningRedoOperation=null;
           RunningOperation=null;
        }


        /// <summary>
        /// Any exception is reported through the owner's UM with the quoted operation name, and
        /// false is returned. A delayed or empty end, which gives false from EndOperation, still
        /// counts as success here.
        /// </summary>
        public bool TryEndOperationWithUI(Operation op) {
            try {
                EndOperation(op);
            } catch(Exception x) {
                Owner.UM.ReportOpenableException("Undoable operation "+op.Name.Quote(), x);
                return false;
            }
            return true;
        }

        public void Undo() {
            Undo(false);
        }

        public void Undo(bool skipDo) {
        Operation op;

            op=UndoStack.Pop();
            
            RunningUndoOperation=op;
            RunningOperation=op;
            try {
                op.Originator.OnBeforeUndoOperation(op);
                if(!skipDo) {
                    op.Undo();
                }
            } catch(Exception) {
                RunningOperation=null;
                RunningUndoOperation=null;
                Clear();
                throw;
            }
            // Cleared before the after-hooks, so AfterUndo handlers see RunningOperation as null.
            RunningOperation=null;
            RunningUndoOperation=null;

           if(op.ChangeModifiedStatus) {
                Owner.ModifiedStatus++;
            }

            RedoStack.Push(op);

            op.Originator.OnAfterUndoOperation(op);
            if(AfterUndo!=null)   // Event-Sink-Timing-Bug
            AfterUndo.DynamicInvoke(this, new OperationEventArgs(op));
        }

        public void Undo(int count) {
            for(;count>0;count--) {
                Undo();
            }
        }
	}
}
