/*
 * Event data carrying a command, its parameter and a handled flag, all plain settable properties
 * with no checks, filled in by whoever raises the event.
 */
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public sealed class ExecutedRoutedEventArgs : RoutedEventArgs
    {
        private ICommand _command;
        public ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        object _parameter;
        public object Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        bool _handled;
        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

        /// <summary>
        /// Command and Parameter start null and Handled false.
        /// </summary>
        public ExecutedRoutedEventArgs()
        { 
        
        }
    }
}
