using System;
using System.Collections.Generic;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Disposable class.  Implementes IDispose, and also has a IsDisposed property, and a list of objects to dispose
    /// for you.
    /// </summary>
    public class Disposable : IDisposable
    {
        /// <summary>
        /// Returns true if the object has already been disposed.
        /// </summary>
        public bool IsDisposed { get { return _mDisposed; } }
        bool _mDisposed = false;

        /// <summary>
        /// Returns a list of objects that are going to be disposed when Dispose is called.
        /// </summary>
        public List<IDisposable> ThingsToDispose { get { return _mThingsToDispose; } }
        List<IDisposable> _mThingsToDispose = new List<IDisposable>();

        protected virtual void Clear()
        {
            foreach (IDisposable i in _mThingsToDispose) i.Dispose();
            _mThingsToDispose.Clear(); // Just in case
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;
            // The flag is set before cleanup, so a repeated or reentrant Dispose returns at once.
            _mDisposed = true;
            if (disposing)
            {
                // If an item throws, the remaining items are not disposed and Clear is not called.
                foreach (IDisposable i in _mThingsToDispose) i.Dispose();
                _mThingsToDispose.Clear();

                // The list is already empty here, so the base Clear finds nothing. Overrides add
                // their own cleanup.
                Clear(); // Get the derived class to do some specific clean up
            }
        }
    }
}
