using System;
using System.Diagnostics.CodeAnalysis;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// An recursion guard
    /// <code>
    /// bool CounterLock lock = new CounterLock();
    /// private void Recursive1() { if (lock.IsLocked) return; lock++; try { Recursive1(); Recursive2(); } finally { lock--; } }
    /// private void Recursive2() { if (lock.IsLocked) return; lock++; try { Recursive1(); Recursive2(); } finally { lock--; } }
    /// </code>
    /// </summary>
    public struct CounterLock
    {
        /// <summary>
        /// The lock counter.  You can increment, decrement just like a bool.
        /// <code>my_counter_lock++</code>
        /// </summary>
        /// <value>The counter.</value>
        internal int Counter { get; set; }

        /// <summary>
        /// Returns an incremented copy instead of changing l. Because this is a struct, lock++
        /// works only through the compiler assigning that copy back to the variable, and copies of
        /// the lock never share a counter.
        /// </summary>
        public static CounterLock operator ++(CounterLock l)
        {
            CounterLock temp = new CounterLock();
            temp.Counter = l.Counter;
            temp.Inc();
            return temp;
        }

        public static CounterLock operator --(CounterLock l)
        {
            CounterLock temp = new CounterLock();
            temp.Counter = l.Counter;
            temp.Dec();
            return temp;
        }

        private void Inc()
        {
            Counter++;
        }

        private void Dec()
        {
            // The throw happens on the temporary copy, so the caller's counter stays at zero.
            Counter--;
            // Every ++ must be matched by exactly one --, usually in a finally block, or the lock
            // stays held or the extra -- throws.
            if (Counter < 0)
            {
                throw new Exception("CounterLock < 0");
            }
        }

        /// <summary>
        /// Returns true if the counter is greater then zero
        /// </summary>
        /// <example>
        /// <code>
        ///  private CounterLock lock = new CounterLock();
        ///  private CounterLock lock2 = new CounterLock();
        ///  int Recursive1() { if (lock.IsLocked) return; lock++; try { Recursive1(); Recursive2(); } finally { lock--;} }
        ///  int Recursive2() { if (lock.IsLocked) return; lock++; try { Recursive1(); Recursive2(); } finally { lock--;} }
        /// </code>
        /// </example>
        /// <value><c>true</c> if this instance is locked; otherwise, <c>false</c>.</value>
        public bool IsLocked
        {
            // Locked at any depth above zero. A default instance is unlocked.
            get { return Counter > 0; }
        }
    }
}
