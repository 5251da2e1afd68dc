/*
 * Keeps a list of disposables, registered through ThingsToDispose, and releases them once when
 * Dispose is called: each item is disposed, the list is emptied, then the virtual Clear runs for
 * subclass cleanup.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public class DisposableResponderController : ResponderController, IDisposable
    {
        private List<IDisposable> _mThingsToDispose = new List<IDisposable>();
        private bool _mDisposed;

        public bool IsDisposed { get { return _mDisposed; } }
        public List<IDisposable> ThingsToDispose { get { return _mThingsToDispose; } }

        public DisposableResponderController(UIElement owner)
            : base(owner)
        {
        }

        protected virtual void Clear() // clear all the necessary references
        {
            foreach (var it in _mThingsToDispose)
                it.Dispose();
            _mThingsToDispose.Clear();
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

            // Set first, so later calls return at once, even if an item threw partway through the
            // loop.
            _mDisposed = true;

            if (disposing)
            {
                foreach (var it in _mThingsToDispose)
                    it.Dispose();
                _mThingsToDispose.Clear();

                // The list is already empty here, so the base Clear loop does nothing; overrides
                // use this call to release other references.
                Clear();
            }
        }
    }
}
