/*
 * Gives each controller an ExecContext that its progress, abort and last-exception members all
 * forward to, so controllers built with the same context report into one place. Both constructors
 * leave ExecContext non-null.
 */
using System;
using System.Runtime.InteropServices;


namespace BELRIDOR.FoundationLibrary
{
    [ComVisible(true),ClassInterface(ClassInterfaceType.AutoDual)]
    public class Controller:IController
    {
        public ExecContext ExecContext { get; set; }
		public Exception SavedException { get; set; } // When saving/loading

		/// <summary>
		/// Read through the shared context, so this shows the latest exception recorded there by
		/// any user of it, such as BaseFile.TryLoad.
		/// </summary>
		public Exception LastException { get { return ExecContext.LastException; } }
		public string LastExceptionString  { get { return ExecContext.LastExceptionString; } }
        // ********** Constructors ***********
        /// <summary>Constructor</summary>
        public Controller()
        {
            ExecContext = new ExecContext();
        }

        /// <summary>Constructor</summary>
        public Controller(ExecContext exe)
        {
            // A null context is replaced by a new private one, so the forwarding members below
            // have an object to call.
            if(exe != null)
            {
                ExecContext = exe;
            }
            else
            {
                ExecContext = new ExecContext();
            }
        }


        // *************************************************************
        // **** Code to incrementaly increate the current progress ********
        // *************************************************************
		protected virtual void IncProgress(int dx)
		{
			ExecContext.IncProgress(dx);
		}
		protected virtual void IncSecondaryProgress(int dx)
		{
			ExecContext.IncSecondaryProgress(dx);
		}

		public void SetProgress(int v, int max)
		{
			ExecContext.SetProgress(v, max);
		}
		public void SetSecondaryProgress(int v, int max)
		{
			ExecContext.SetSecondaryProgress(v, max);
		}
		/// <summary>
		/// Forwards to the context; subclasses can override it, and it is virtual like the two
		/// increment methods.
		/// </summary>
		protected virtual void ThrowOnAborted()
		{
			ExecContext.ThrowOnAborted();
		}

    }
}
