using System;
using System.Diagnostics;
using System.Collections.Generic;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.FoundationLibrary
{
	//---------------------------------------
	/// <summary>
	/// The simplest Controller class that implements IDisposable to help
	/// manage using blocks in a Controller context.
	/// </summary>
	public class DisposableController : Controller, IDisposable
	{
		private List<IDisposable> _mThingsToDispose = new List<IDisposable>();
		public List<IDisposable> ThingsToDispose { get { return _mThingsToDispose;} }

		//==================================================================
		[DebuggerStepThrough]
		public DisposableController() { }

		//==================================================================
		[DebuggerStepThrough]
		public DisposableController(ExecContext e)
			: base(e)
		{
		}

		//==================================================================
		~DisposableController()
		{
#if DEBUG
			try
			{
#endif
				Dispose(false);
#if DEBUG
			}
			catch (Exception ex)
			{
				Debug.Assert(ex == null); // Break to debugger if in debug build
			}
#endif
		}

		//==================================================================
		private bool _mDisposed;
		public bool IsDisposed { get { return _mDisposed;}}

		protected virtual void Clear()
		{
			foreach (IDisposable d in _mThingsToDispose)
			{
				d.Dispose();
			}

			_mThingsToDispose.Clear();
		}		

		//==================================================================
		/// <summary>
		/// Used in the using{} context, to dispose of the object when it
		/// falls out of scope
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		private void Dispose(bool disposing)
		{
			if (IsDisposed) return;

			_mDisposed = true;

			if (disposing == false) return;
			
			// Free other state (managed objects).
			foreach (IDisposable t in _mThingsToDispose)
			{
				t.Dispose();
			}
			_mThingsToDispose.Clear();

			Clear();
		}		
	}
}
