/*
 * Extends the WPF progress bar so it can carry a command, a parameter and a target, as a button
 * does. When Command is assigned, the dependency-property callback unsubscribes from the old
 * command's CanExecuteChanged and subscribes to the new one. Each CanExecuteChanged notification
 * re-evaluates CanExecute and sets IsEnabled from the result. When Value lands exactly on Maximum,
 * the command is executed. The optional constructor flag applies a toolbar style found by resource
 * lookup, except when the application runs as an Office add-in.
 */
namespace BELRIDOR.AppLibrary
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BELRIDOR.FoundationLibrary;

    public class CustomProgressBar : ProgressBar, ICommandSource, IResponderCommandSource
    {
        /// <summary>
        /// Holds the delegate last created by AddCommand; a new one is stored on every Command
        /// change, even when the new command is null.
        /// </summary>
        private EventHandler CanExecuteChangedHandler;

        /// <summary>
        /// Setting Command through this property, including from XAML or a binding, runs
        /// CommandChanged, so the CanExecuteChanged subscription is always rewired.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomProgressBar), new PropertyMetadata((object)null, new PropertyChangedCallback(CommandChanged)));

        /// <summary>
        /// Null when Command is unset or is not of the library's Command type, because the
        /// conversion uses 'as'.
        /// </summary>
        public Command CustomCommand
        {
            get
            {
                return Command as Command;
            }
        }

        public CustomProgressBar()
        {
        }

        /// <summary>
        /// Passing false leaves the default style, the same as the parameterless constructor.
        /// </summary>
        public CustomProgressBar(bool toolbarStyle)
        {
            if (toolbarStyle && GlobalVariables.ApplicationType != ApplicationType.OfficeAddIn)
            {
                object style = this.TryFindResource("ToolBarProgressBar");
                // The cast passes null through, so a missing resource sets Style to null rather
                // than throwing; a resource of another type would throw InvalidCastException.
                Style = (Style)style;
            }
        }

        /// <summary>
        /// oldCommand is not used here; unsubscribing from it is done by HookUpCommand before this
        /// runs.
        /// </summary>
        private void AddCommand(ICommand oldCommand, ICommand newCommand)
        {
            EventHandler handler = new EventHandler(CanExecuteChanged);
            CanExecuteChangedHandler = handler;

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += CanExecuteChangedHandler;
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomProgressBar ctrl = (CustomProgressBar)d;
            // d is this control type because the property is registered with CustomProgressBar as
            // its owner.
            ctrl.HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        /// <summary>
        /// Unsubscribing first means a replaced command stops toggling IsEnabled on this control.
        /// </summary>
        private void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                RemoveCommand(oldCommand, newCommand);
            }

            AddCommand(oldCommand, newCommand);
        }

        private void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            // A new delegate for the same method on the same instance compares equal to the one
            // added in AddCommand, so -= removes that subscription.
            EventHandler handler = new EventHandler(CanExecuteChanged);
            oldCommand.CanExecuteChanged -= handler;
        }

        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(CustomProgressBar), new PropertyMetadata((object)null, new PropertyChangedCallback(CommandTargetChanged)));

        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// The new target is not acted on here; CanExecuteChanged and OnValueChanged read
        /// CommandTarget when they run.
        /// </summary>
        private static void CommandTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(CustomProgressBar), new PropertyMetadata((object)null, new PropertyChangedCallback(CommandParameterChanged)));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        private static void CommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Routed commands are queried with CommandTarget; other ICommand implementations get only
        /// CommandParameter. When Command is null nothing happens, so IsEnabled keeps its last
        /// value.
        /// </summary>
        private void CanExecuteChanged(object sender, EventArgs e)
        {
            if (Command != null)
            {
                RoutedCommand command = Command as RoutedCommand;

                // If this command is a RoutedCommand
                if (command != null)
                {
                    if (command.CanExecute(CommandParameter, CommandTarget))
                    {
                        IsEnabled = true;
                    }
                    else
                    {
                        IsEnabled = false;
                    }
                }

                // If not
                else
                {
                    if (Command.CanExecute(CommandParameter))
                    {
                        IsEnabled = true;
                    }
                    else
                    {
                        IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the base class has raised ValueChanged. It fires only when the new value
        /// equals Maximum exactly: with Maximum 100, setting 99.5 and then 100 fires once, at 100.
        /// Lowering the value and reaching Maximum again fires again. Execute is called without a
        /// CanExecute check.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            if (newValue == Maximum)
            {
                if (Command != null)
                {
                    RoutedCommand command = Command as RoutedCommand;

                    // If this command is a RoutedCommand
                    if (command != null)
                    {
                        command.Execute(CommandParameter, CommandTarget);
                    }

                    // If not
                    else
                    {
                        Command.Execute(CommandParameter);
                    }
                }
            }
        }
    }
}
