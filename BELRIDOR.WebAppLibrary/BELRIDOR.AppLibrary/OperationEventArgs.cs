/*
 * Declares the handler signature for events that carry an OperationEventArgs.
 */
namespace BELRIDOR.AppLibrary
{
	public delegate void OperationEventHandler (object sender,OperationEventArgs e);
}
