using System;
using System.Windows;
using System.Windows.Controls;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// Event Arguments for an <see cref="Operation"/>
	/// </summary>
	public class OperationEventArgs : EventArgs
	{
		/// <summary>
		/// The Operation
		/// </summary>
		public Operation Operation;

		/// <summary>
		/// Create an <see cref="OperationEventArgs"/>
		/// </summary>
		/// <param name="op"></param>
		public OperationEventArgs(Operation op)
		{
			// The operation is stored as given with no null check; handlers read the field
			// directly.
			this.Operation = op;
		}
	}
}
