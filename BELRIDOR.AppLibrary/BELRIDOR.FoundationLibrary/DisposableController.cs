using System;
using System.Collections.Generic;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Controller that can be derived
    /// - disposes and clears list of things to dispose on Dispose
    /// - disposes and clears list of things to dispose on Clear
    /// - does things in derivation's Clear
    /// </summary>
    public class DisposableController : Controller, IDisposable
    {
        /// <summary>
        /// Anything added here is owned by this controller and disposed with it.
        /// </summary>
        private List<IDisposable> _mThingsToDispose = new List<IDisposable>();


        private bool _mDisposed;

        /// <summary>
        /// Whether Dispose has already been called
        /// </summary>
        public bool IsDisposed { get { return _mDisposed; } }

        /// <summary>
        /// List of things to dispose when we are disposed
        /// </summary>
        public List<IDisposable> ThingsToDispose { get { return _mThingsToDispose; } }

        public DisposableController()
        {
        }

        public DisposableController(ExecContext e)
            : base(e)
        {
        }

        /// <summary>
        /// Base clear method disposes and clears list.
        /// </summary>
        protected virtual void Clear()
        {
            // Item Dispose calls must not add to or remove from this list, or the enumeration
            // throws; if one item throws, later items stay undisposed and the list is not cleared.
            foreach (IDisposable d in _mThingsToDispose)
                d.Dispose();

            _mThingsToDispose.Clear();
        }

        /// <summary>
        /// Elaboration of IDisposable pattern by MSDN
        /// http://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx
        /// Unsure about storing Shared* things, since if they get disposed, they will not be unused and probably error
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (this.IsDisposed)
                return;

            // Set before disposing anything so a re-entrant Dispose call, or a retry after an item
            // throws, returns early instead of disposing items twice.
            _mDisposed = true;

            // If disposing equals true, dispose all managed 
            // and unmanaged resources.
            if (disposing)
            {
                // Dispose managed resources.
                foreach (IDisposable d in _mThingsToDispose)
                    d.Dispose();

                // Emptied before the virtual Clear runs, so the base loop finds nothing and
                // overrides see an empty list.
                _mThingsToDispose.Clear();

                Clear();
            }
        }

        // Use C# destructor syntax for finalization code.
        /// <summary>
        /// Finalizer that will dispose ThingsToDispose should this object never get Disposed.
        /// </summary>
        ~DisposableController()
        {
            // Exceptions are swallowed because one escaping a finalizer would end the process.
            try
            {
                Dispose(true);
            }
            catch (Exception)
            {
            }
        }

    }
}
