/*
 * A contract for objects that carry a command and its parameter.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
	{
	public interface ICommandOwner
		{
		ICommand Command { get; }
		object CommandParameter { get; }
		}
	}
