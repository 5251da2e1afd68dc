/*
 * Base for objects that share an ExecContext for progress reporting, abort checks and the last
 * exception. Both constructors leave ExecContext non-null, creating a fresh context when none is
 * given. Passing one context to several controllers lets them report progress and errors to the
 * same place. LastException and LastExceptionString read through to that context, while
 * SavedException is kept on the controller itself.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    public class Controller : IController
    {
        private ExecContext _execContext;
        private Exception _savedException;

        public ExecContext ExecContext
        {
            get
            {
                return this._execContext;
            }
            set
            {
                this._execContext = value;
            }
        }


        public Exception SavedException
        {
            get
            {
                return this._savedException;
            }
            set
            {
                this._savedException = value;
            }
        }


        public Exception LastException
        {
            get
            {
                return this.ExecContext.LastException;
            }
        }
        public string LastExceptionString
        {
            get
            {
                return ExecContext.LastExceptionString;
            }
        }

        public Controller()
        {
            ExecContext = new ExecContext();
        }

        public Controller(ExecContext exe)
        {
            if (exe != null)
            {
                ExecContext = exe;
            }
            else
            {
                ExecContext = new ExecContext();
            }
        }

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
        /// Delegates to the context, so the controller reacts only to an abort reported by its
        /// ExecContext.
        /// </summary>
        protected virtual void ThrowOnAborted()
        {
            ExecContext.ThrowOnAborted();

           
        }
    }
}
