/*
 * Gives subclasses one-shot disposal. Objects added to ThingsToDispose are disposed and dropped
 * when Dispose runs, a repeated Dispose does nothing, and the virtual Clear hook lets a subclass
 * free its own resources in the same pass.
 */
using System;
using System.Collections.Generic;

namespace BELRIDOR.FoundationLibrary
{
    public class Disposable: IDisposable
    {
        bool _mDisposed = false;
        List<IDisposable> _mThingsToDispose = new List<IDisposable>();
        #region PROPERTIES
        #region ISDISPOSED
        public Boolean IsDisposed
        {
            get { return _mDisposed; }
        }
        #endregion
        #region THINGSTODISPOSE
        public List<IDisposable> ThingsToDispose
        {
            get { return _mThingsToDispose; }
        }
        #endregion
        #endregion
        #region METHODS
        #region (protected) Clear
        protected virtual void Clear()
        {
            foreach (IDisposable disp in _mThingsToDispose)
                disp.Dispose();

            _mThingsToDispose.Clear();
        }
        #endregion
        #region (public) Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region (void) Dispose(bool)
        /// <summary>
        /// The flag is set before anything is disposed, so a second call returns at once, including
        /// one reached again while items are being disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            _mDisposed = true;

            if (disposing)
            {
                foreach(IDisposable disp in _mThingsToDispose)
                    disp.Dispose();
                _mThingsToDispose.Clear();
                // The list is already empty here, so the base loop does nothing; the call exists
                // to run any override, which in Registry closes the root key.
                this.Clear();
            }
        }
        #endregion
        #endregion
    }
}
