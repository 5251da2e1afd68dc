/*
 * Exposes an execution context plus the last exception and its text.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
	public interface IController
	{
		ExecContext ExecContext {get;set;}
		Exception LastException{get;}
		string LastExceptionString{get;}
	}
}
