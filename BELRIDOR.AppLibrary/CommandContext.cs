/*
 * Carries the state of one command dispatch between the command system and its responders: the
 * command, its parameter and return value, the routed event arguments, and flags a handler reads
 * or sets. Handlers in the capture page, for example, test InUpdate to choose between setting
 * IsEnabled and doing the work. The shortcut properties derive typed views of these fields, and
 * the Is*Command helpers tell a handler which command it received.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class CommandContext
	{
		#region menu data (variable access)
		public ICommand ICommand
		{
			get;
			set;
		}

		public object Parameter
		{
			get;
			set;
		}
		public object ReturnValue
		{
			get;
			set;
		}

		public CanExecuteRoutedEventArgs UpdateEventArgs
		{
			get;
			set;
		}
		public ExecutedRoutedEventArgs ExcuteEventArgs
		{
			get;
			set;
		}
		
		public bool InUpdate
		{
			get;
			set;
		}
		public bool InReturn
		{
			get;
			set;
		}
		public bool InNonUICall
		{
			get;
			set;
		}
		public bool IsOpening
		{
			get;
			set;
		}
		public bool IsChecked
		{
			get;
			set;
		}
		public bool IsEnabled
		{
			get;
			set;
		}
		public bool IsAborted
		{
			get;
			set;
		}
		public bool IsVisible
		{
			get;
			set;
		}
		public string NewTitle
		{
			get;
			set;
		}

		public object Handler
		{
			get;
			set;
		}
		public ICommandResponder ResponderHandler
		{
			get
			{
				return Handler as ICommandResponder;
			}
		}
		public ICommandResponder ReturnHandler
		{
			get;
			set;
		}
		public IInputElement SystemHandler
		{
			get;
			set;
		}
		public ICommandResponder OriginalResponder
		{
			get;
			set;
		}

		public object OriginalSource
		{
			get;
			set;
		}
		#endregion

		#region access shortcuts
		public DateTime StartTime {  get;  set; }
		public DateTime EndTime {  get;  set; }
		/// <summary>
		/// Until EndTime is set it keeps its default value, so Duration is negative.
		/// </summary>
		public TimeSpan Duration
		{
			get
			{
				return EndTime - StartTime;
			}
		}

		public bool IsMenuItem
		{
			get
			{
				return (Command != null && Command.Control is MenuItem);
			}
		}

		public DependencyObject OriginalDependencyObject
		{
			get
			{
				return OriginalSource as DependencyObject;
			}
		}
		/// <summary>
		/// This property and the next use hard casts, so a source of another type throws
		/// InvalidCastException, while a null source yields null.
		/// </summary>
		public UIElement OriginalUIElement
		{
			get { return (UIElement)OriginalSource; }
		}
		public FrameworkElement OriginalFrameworkElement
		{
			get
			{
				return (FrameworkElement)OriginalSource;
			}
		}

		public IUrl UrlParameter
		{
			set
			{
				Parameter = value;
			}
			get
			{
				return Parameter as IUrl;
			}
		}
		public IUrl ReturnUrl
		{
			set
			{
				ReturnValue = value;
			}
			get
			{
				return ReturnValue as IUrl;
			}
		}

		public Command Command
		{
			get { return ICommand as Command; }
		}
		public ItemsControl ItemsControl
		{
			get { if (Command != null) { return Command.ItemsControl; } return null; }
		}

		public Selector ItemsSelector
		{
			get { return ItemsControl as Selector; }
		}

		/// <summary>
		/// Falls back in order to the Command's OperationName, then a string Parameter, then the
		/// literal "Unknown". A plain routed command with Parameter "Save" has no Command wrapper
		/// and so yields "Save".
		/// </summary>
		public string OperationName
		{
			get
			{
				if (Command != null)
				{
					return Command.OperationName;
				}
				else if (Parameter is string)
				{
					return (string)Parameter;
				}
				else
				{
					return "Unknown";
				}
			}
		}

		public string StringParameter
		{
			get
			{
				return Parameter as string;
			}
		}

		public DialogPageBase SourcePage
		{
			get
			{
				// With no original source the lookup is skipped and null is returned.
				if (OriginalFrameworkElement == null)
				{
					return null;
				}

				var res = OriginalFrameworkElement.FindVisualAncestorOrSelf<DialogPageBase>();
				return res;
			}
		}
		#endregion

		public CommandContext()
		{
			// The start time is taken at construction, so Duration measures from the moment the
			// context was created.
			IsVisible = true;

			StartTime = DateTime.Now;
		}

		public void CloseDropdown()
		{
			if (Command != null)
			{
				var miResponder = Command.ParentControl;
				var diPage = miResponder as ContextMenu;
				if (diPage != null)
				{
					diPage.IsOpen = false;
				}
				var miMenuItem = Command.ParentControl as MenuItem;
				if (miMenuItem != null)
				{
					miMenuItem.IsSubmenuOpen = false;
				}
			}
		}

		public IUrl GetUrlParameter(IUrl def)
		{
			if (UrlParameter != null)
			{
				return UrlParameter;
			}
			return def;
		}

		public bool IsDebugCommand(string mod)
		{
			return (Command is DebugCommand && Command.Modifier == mod);
		}

		/// <summary>
		/// Three cases. "Do" matches a context that has no real command, or any MiscItemCommand. A
		/// MiscItemCommand matches when its Modifier equals c ignoring case. Otherwise only a
		/// NotACommand context whose string Parameter equals c exactly matches, so Parameter "Save"
		/// matches "Save" but not "save".
		/// </summary>
		public bool IsItemCommand(string c)
		{
			if (c == "Do")
			{
				return (ICommand == ApplicationCommands.NotACommand || ICommand is MiscItemCommand);
			}
			else if (Command is MiscItemCommand c1 && c1.Modifier.EqualsIgnoreCase(c))
			{
				return true;
			}
			else
			{
				return (ICommand == ApplicationCommands.NotACommand && StringParameter == c);
			}
		}
		public bool IsSystemCommand(ICommand c)
		{
			// True both for the routed command itself and for a Command that wraps it through
			// SystemCommand.
			return (ICommand == c || IsSystemCommandWrapper(c));
		}
		public bool IsSystemCommandWrapper(ICommand c)
		{
			return (Command != null && Command.SystemCommand == c);
		}

		#region convert
		public override string ToString()
		{
			var res = base.ToString();
			if (ICommand != null)
			{
				res += " " + ICommand.ToString();
			}
			return res;
		}
		#endregion
	}
}
