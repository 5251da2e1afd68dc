using System.Collections.ObjectModel;

namespace BELRIDOR.AppLibrary
{
	//------------------------------------------------------------------
	/// <summary>
	/// This class holds Operation objects as a stack.
	/// </summary>
	public class OperationStack : ObservableCollection<Operation>
	{
		public Operation Peek()
		{
			if (Count == 0)
			{
				return null;
			}

			// The top of the stack is index 0.
			return this[0];
		}

		public Operation Pop()
		{
			Operation ret = Peek();
			// On an empty stack this throws, while Peek returns null.
			RemoveAt(0);
			return ret;
		}

		public void Push(Operation op)
		{
			Insert(0, op);
		}
	}
}
