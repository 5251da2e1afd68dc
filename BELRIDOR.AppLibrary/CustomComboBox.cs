/*
 * A combo box that runs a command when the selection changes or when Enter is pressed, and enables
 * or disables itself from the command's CanExecute. Command, CommandTarget and CommandParameter
 * are dependency properties registered in the static constructor. A change to Command calls
 * CommandChanged, which moves the CanExecuteChanged subscription from the old command to the new
 * one. A RoutedCommand is run or queried with both the parameter and the target; any other
 * ICommand gets only the parameter.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
    public class CustomComboBox : ComboBox, ICommandSource, IResponderCommandSource
    {
        private EventHandler CanExecuteChangedHandler;
        public static readonly DependencyProperty CommandProperty;
        private void AddCommand(ICommand oldCommand, ICommand newCommand)
        {
            // The handler is kept in a field so the combo box holds a strong reference to it. This
            // matters where a command stores handlers weakly, as RoutedCommand does through
            // CommandManager.RequerySuggested.
            EventHandler handler = new EventHandler(CanExecuteChanged);
            CanExecuteChangedHandler = handler;
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += CanExecuteChangedHandler ;
            }
        }
        
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomComboBox c = (CustomComboBox)d;
            c.HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                // Unsubscribes before subscribing, so a command that is replaced no longer toggles
                // this control.
                RemoveCommand(oldCommand, newCommand);
            }
            AddCommand(oldCommand, newCommand);
        }

        private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            EventHandler handler = new EventHandler(CanExecuteChanged);
            // Delegates compare equal by target and method, so this new delegate removes the one
            // that AddCommand attached.
            oldCommand.CanExecuteChanged -= handler;
        }

        public static readonly DependencyProperty CommandTargetProperty;

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        private static void CommandTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty CommandParameterProperty;

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        private static void CommandParameterChanged(DependencyObject d,
                    DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// IsEnabled follows CanExecute only when the command raises CanExecuteChanged. A
        /// RoutedCommand is asked with CommandTarget as well.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (this.Command != null)
            {
                RoutedCommand command = this.Command as RoutedCommand;

                // If a RoutedCommand.
                if (command != null)
                {
                    if (command.CanExecute(CommandParameter, CommandTarget))
                    {
                        this.IsEnabled = true;
                    }
                    else
                    {
                        this.IsEnabled = false;
                    }
                }
                // If a not RoutedCommand.
                else
                {
                    if (Command.CanExecute(CommandParameter))
                    {
                        this.IsEnabled = true;
                    }
                    else
                    {
                        this.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The base runs first and SelectionChanged handlers may mark the event handled, which
        /// suppresses the command. Any selection change runs the command, including one made from
        /// code.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (e.Handled)
            {
                return;
            }
            if (this.Command != null)
            {
                e.Handled = true;
                RoutedCommand command = this.Command as RoutedCommand;

                // If a RoutedCommand.
                if (command != null)
                {
                    command.Execute(CommandParameter, CommandTarget);
                }
                // If a not RoutedCommand.
                else
                {
                    Command.Execute(CommandParameter);
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            // Key.Return and Key.Enter are the same key value.
            if (e.Key == Key.Return)
            {
                if (this.Command != null)
                {
                    e.Handled = true;
                    RoutedCommand command = this.Command as RoutedCommand;
                    object par = this.CommandParameter;
                    // For an editable box with no parameter set, the typed text becomes the
                    // parameter. Typing "abc" and pressing Enter runs Execute("abc").
                    if(this.IsEditable && par == null)
                    {
                        par = this.Text;
                    }
                    // If a RoutedCommand.
                    if (command != null)
                    {
                        command.Execute(par, CommandTarget);
                    }
                    // If a not RoutedCommand.
                    else
                    {
                        Command.Execute(par);
                    }
                }
            }
        }

        /// <summary>
        /// Null when Command is not of the Command type.
        /// </summary>
        public Command CustomCommand
        {
            get { return Command as Command; }
        }
        
        static CustomComboBox()
        {
            // Each property registers with a null default and its own change callback; only the
            // Command callback does any work.
            CommandProperty =
                        DependencyProperty.Register("Command",
                        typeof(ICommand), typeof(CustomComboBox),
                        new PropertyMetadata((ICommand)null,
                        new PropertyChangedCallback(CommandChanged)));

            CommandTargetProperty =
                        DependencyProperty.Register("CommandTarget",
                        typeof(IInputElement), typeof(CustomComboBox),
                        new PropertyMetadata((IInputElement)null,
                        new PropertyChangedCallback(CommandTargetChanged)));

            CommandParameterProperty =
                        DependencyProperty.Register("CommandParameter",
                        typeof(object), typeof(CustomComboBox),
                        new PropertyMetadata((object)null,
                        new PropertyChangedCallback(CommandParameterChanged)));
            
        }

        
        public CustomComboBox()
            : base()
        {
            // FindResource throws when the key is not found, so this constructor needs the ToolBar
            // combo box style to be reachable.
            this.Style = (Style)(this.FindResource(System.Windows.Controls.ToolBar.ComboBoxStyleKey));
        }

        public CustomComboBox(bool toolbarStyle)
            : base()
        {
            // Passing false keeps the default ComboBox style.
            if (toolbarStyle)
            {
                this.Style = (Style)(this.FindResource(System.Windows.Controls.ToolBar.ComboBoxStyleKey));
            }
        }
    }
}
