/*
 * Routes commands from controls up the visual tree to command responders and keeps those controls'
 * state in step. A timer polls every 200 ms, walking each visible attached root: panes refresh,
 * and each control tagged with a Command or carrying an "Action" extended property is dispatched
 * in update mode, so responders fill the context with enabled, checked and title state that
 * UpdateItem applies. Clicks caught on a root dispatch the button's action for real, with
 * DisableUpdate raised meanwhile so polling and further clicks are skipped. OnExecuteCommand
 * dispatches a tagged command and reports it to the application tracker.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public static class CommandRouter
	{
		#region Public Static Members

		public static ObservableCollection<Command> RegisteredCommands = new ObservableCollection<Command>();
		public static ObservableCollection<IResponderController> RegisteredResponders = new ObservableCollection<IResponderController>();
		public static ObservableCollection<UIElement> Roots = new ObservableCollection<UIElement>();
		public static DispatcherTimer Timer = new DispatcherTimer();
		/// <summary>
		/// Nesting counter: any value above zero makes Update and OnControlClicked return early, so
		/// raising it must be paired with lowering it in a finally block.
		/// </summary>
		static int _smDisableUpdate;
		public static int DisableUpdate 
		{
			get { return _smDisableUpdate; }
			set
			{
				// The value is stored before the check, so a negative value stays stored after the
				// exception.
				_smDisableUpdate = value;
				if (_smDisableUpdate < 0)
					throw new Exception("DisableUpdate < 0");
			}
		}

		/// <summary>
		/// Holds the last click's event args so the same args object arriving at OnControlClicked
		/// again is dispatched only once.
		/// </summary>
		static EventArgs _smLastEvent = null;

		static CommandRouter()
		{
			Timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
			Timer.Tick +=(EventHandler)delegate
			{
				CommandRouter.Update();
			};
			Timer.Start();
		}
		public static void RegisterCommand(Command cmd)
		{
			RegisteredCommands.Add(cmd);
		}
		public static void UnregisterCommand(Command cmd)
		{
			RegisteredCommands.Remove(cmd);
		}

		public static void RegisterResponder(IResponderController cmd)
		{
			RegisteredResponders.Add(cmd);
		}
		public static void UnregisterResponder(IResponderController cmd)
		{
			RegisteredResponders.Remove(cmd);
		}

		public static void Update()
		{
			if(DisableUpdate > 0)
				return;

			foreach (UIElement el in Roots)
			{
				if (el.Visibility != Visibility.Visible)
					continue;
				UpdateControls(el);
			}
		}

		public static void AttachRoot(UIElement root)
		{
			Roots.Add(root);
			// Removing first keeps a root attached twice from getting a second handler; passing
			// true lets the handler run even after a control marked the click handled.
			root.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnControlClicked));
			root.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnControlClicked), true);

			if (root is global::System.Windows.Controls.ChildWindow)
			{
				global::System.Windows.Controls.ChildWindow cw = root as global::System.Windows.Controls.ChildWindow;
				// Closed child windows leave Roots, so the timer stops walking them.
				cw.Closed += (EventHandler)delegate
				{
					Roots.Remove(root);
				};
			}

		}

		public static void UpdateControls(UIElement root)
		{
			foreach (Pane pane in root.EnumerateVisualDecendents<Pane>())
			{
				pane.CheckRefreshStatusRoot();
			}

			foreach (Control c in root.EnumerateVisualDecendents<Control>())
			{
				// A Command in Tag takes precedence; the Action property is read only for untagged
				// controls.
				if (c.Tag is Command)
				{
					OnCommand(c, true);
					continue;
				}

				string action = c.GetExtendedProperty("Action");
				string parameter = c.GetExtendedProperty("Parameter");

				if (action != null)
				{
					OnAction(c, action, parameter, true);
					continue;
				}
			}
		}

		public static bool OnCommand(Control c, bool inUpdate)
		{
			CommandContext cc;
			cc = new CommandContext();
			cc.ICommand = (Command)c.Tag;
			cc.Command.Control = c;
			cc.InUpdate = inUpdate;
			cc.Parameter = cc.Command.Argument;
			cc.OriginalSource = c;
			return OnCommand(cc);
		}

		public static bool OnAction(Control src, string what, string arg, bool inUpdate)
		{
			return OnCommand(new CommandContext()
				{
					ICommand = new ActionCommand(what, arg),
					Command = { Control = src },
					InUpdate = inUpdate,
					Parameter = arg,
					OriginalSource = src
				});
		}

		/// <summary>
		/// Starts at the responder enclosing the source; if it names a first responder, the search
		/// restarts at the responder enclosing that element. Each responder up the chain is offered
		/// the context until one returns true and is recorded as Handler. In update mode the
		/// control is refreshed whether or not anyone handled it.
		/// </summary>
		public static bool OnCommand(CommandContext cc)
		{

			DependencyObject dobj = (DependencyObject)cc.OriginalDependencyObject;
			var r = dobj.FindVisualAncestorOrSelf<ICommandResponder>();

			if (r == null) return false;

			FrameworkElement first = r.GetFirstResponder() as FrameworkElement;

			if (first != null)
				r = first.FindVisualAncestorOrSelf<ICommandResponder>();

			bool handled = false;
			while (r != null)
			{
				handled = r.OnCommand(cc);
				if (handled)
				{
					cc.Handler = r;
					cc.ReturnHandler = r;
					break;
				}

				// Searches strictly above the current responder, so the loop ends when no ancestor
				// responds.
				r = ((FrameworkElement)r).FindVisualAncestor<ICommandResponder>();
			}

			if (cc.InUpdate)
			{
				UpdateItem(cc);
			}
			return handled;
		}

		public static void UpdateItem(CommandContext cc)
		{
			ButtonBase button = cc.Command.Control as ButtonBase;

			if (button != null)
			{
				button.IsEnabled = cc.IsEnabled;

				if (cc.NewTitle != null)
					button.Content = cc.NewTitle;
			}

			// ToggleButton derives from ButtonBase, so a toggle gets enabled and title updates as
			// well as its checked state.
			ToggleButton cb = cc.Command.Control as ToggleButton;

			if (cb != null)
			{
				cb.IsChecked = cc.IsChecked;
			}
		}


		public static void OnControlClicked(object sender, MouseButtonEventArgs e)
		{
			if (DisableUpdate > 0)
				return;

			if (e == _smLastEvent)
				return;

			_smLastEvent = e;

			FrameworkElement src = e.OriginalSource as FrameworkElement;

			if (src != null)
			{
				ButtonBase button = src.FindVisualAncestorOrSelf<ButtonBase>();
				if (button != null)
				{
					string action = button.GetExtendedProperty("Action");
					string parameter = button.GetExtendedProperty("Parameter");

					if (!action.IsNull())
					{
						e.Handled = true;
						try
						{
							DisableUpdate++;
							OnAction(button, action, parameter, false);
						}
						finally
						{
							DisableUpdate--;
						}
					}
				}
			}
		}

		public static void OnExecuteCommand(object sender, EventArgs e)
		{
			Control s = (Control)sender;
			Command cmd = s.Tag as Command;

			CommandContext cc;

			cc = new CommandContext();
			cc.ICommand = cmd;
			cc.Command.Control = s;
			cc.InUpdate = false;
			cc.Parameter = cmd.Argument;
			cc.OriginalSource = sender;
			// StartTime and EndTime bracket the dispatch; the command is tracked only when a
			// responder handled it, while exceptions are tracked and then rethrown.
			cc.StartTime = DateTime.Now;

			try
			{
				OnCommand(cc);
				cc.EndTime = DateTime.Now;
				
				if (cc.Handler != null)
				{
					ApplicationTracker.Default.TrackCommand(cc);
				}
			}
			catch (Exception ex)
			{
				ApplicationTracker.Default.TrackCommandException(ex, cc);
				throw;
			}

		}

		#endregion
	}
}
