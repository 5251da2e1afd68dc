/*
 * Holds the state of a can-execute query as it travels along a routed event: the command and its
 * parameter go in, and handlers answer through CanExecute, ContinueRouting and Handled.
 */
using System.Windows;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public sealed class CanExecuteRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Every backing field starts at false or null, so a query nobody answers reports that the
        /// command cannot execute.
        /// </summary>
        private bool _canExecute;
        private ICommand _command;
        private bool _continueRouting;
        private object _parameter;
        private bool _handled;

        public bool CanExecute
        {
            get { return _canExecute; }
            set { _canExecute = value; }
        }

        public ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        public bool ContinueRouting
        {
            get { return _continueRouting; }
            set { _continueRouting = value; }
        }

        public object Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }
    }
}
