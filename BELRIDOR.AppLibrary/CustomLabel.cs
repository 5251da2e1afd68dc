/*
 * Lets a WPF label act as a command source, with Command, CommandTarget and CommandParameter
 * dependency properties. The label's IsEnabled follows the command's CanExecute result. Changing
 * Command unsubscribes from the old command and subscribes to the new one, and each
 * CanExecuteChanged event from the new command re-runs the check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
	public class CustomLabel : System.Windows.Controls.Label, ICommandSource, IResponderCommandSource
	{
		public Command CustomCommand
		{
			get { return Command as Command; }
		}


		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomLabel), new UIPropertyMetadata(CommandChanged));

		public static readonly DependencyProperty CommandTargetProperty =
			DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(CustomLabel), new UIPropertyMetadata(CommandTargetChanged));

		public static readonly DependencyProperty CommandParameterProperty =
			DependencyProperty.Register("CommandParameter", typeof(Object), typeof(CustomLabel), new UIPropertyMetadata(CommandParameterChanged));

		/// <summary>
		/// Holds the delegate subscribed to the current command; AddCommand replaces it on every
		/// command change.
		/// </summary>
		EventHandler CanExecuteChangedHandler;

		void AddCommand(ICommand oldCommand, ICommand newCommand)
		{
			var handler = new EventHandler(CanExecuteChanged);
			CanExecuteChangedHandler = handler;
			if (newCommand != null)
			{
				newCommand.CanExecuteChanged += CanExecuteChangedHandler;
			}
		}

		public ICommand Command
		{
			get
			{
				return (ICommand)GetValue(CommandProperty);
			}
			set
			{
				SetValue(CommandProperty, value);
			}
		}

		private static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = (CustomLabel)d;
			control.HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
		}

		void HookUpCommand(ICommand oldCommand, ICommand newCommand)
		{
			if (oldCommand != null)
			{
				RemoveCommand(oldCommand, newCommand);
			}
			AddCommand(oldCommand, newCommand);
		}

		/// <summary>
		/// A fresh delegate over the same instance method compares equal to the one added earlier,
		/// so this removal detaches the earlier subscription.
		/// </summary>
		void RemoveCommand(ICommand oldCommand, ICommand newCommand)
		{
			var handler = new EventHandler(CanExecuteChanged);
			oldCommand.CanExecuteChanged -= handler;
		}
		public IInputElement CommandTarget
		{
			get
			{
				return (IInputElement)GetValue(CommandTargetProperty);
			}
			set
			{
				SetValue(CommandTargetProperty, value);
			}
		}

		/// <summary>
		/// Changes to the target or the parameter do nothing here, so IsEnabled is only recomputed
		/// when the command raises CanExecuteChanged.
		/// </summary>
		static void CommandTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{ }

		public object CommandParameter
		{
			get
			{
				return GetValue(CommandParameterProperty);
			}
			set
			{
				SetValue(CommandParameterProperty, value);
			}
		}

		static void CommandParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{ }

		/// <summary>
		/// A RoutedCommand is queried with CommandTarget so the check routes from that element,
		/// while other commands get only the parameter. A null Command leaves IsEnabled unchanged.
		/// </summary>
		private void CanExecuteChanged(object sender, EventArgs e)
		{
			if (Command != null)
			{
				RoutedCommand command = Command as RoutedCommand;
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
	}
	

}
