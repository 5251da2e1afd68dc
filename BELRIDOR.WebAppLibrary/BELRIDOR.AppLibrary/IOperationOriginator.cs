/*
 * Begins a named operation, then receives hooks before and after each do, undo and redo of that
 * operation.
 */
namespace BELRIDOR.AppLibrary
{
	public interface IOperationOriginator
	{
		Operation BeginOperation(string name);
		void OnBeforeDoOperation (Operation op);
		void OnBeforeUndoOperation (Operation op);
		void OnBeforeRedoOperation (Operation op);
		void OnAfterDoOperation (Operation op);
		void OnAfterUndoOperation (Operation op);
		void OnAfterRedoOperation (Operation op);
	}
}
