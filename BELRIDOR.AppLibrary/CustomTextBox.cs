/*
 * Text box that takes part in the command system and serves as a find/replace target. OnCommand
 * picks a handler by the command's type. Each handler runs in two passes: while cc.InUpdate is set
 * it only reports enabled or checked state and returns true, otherwise it acts. Searching goes
 * through an IFindTextSource, which finds matches in the text; FindText then moves the selection
 * onto them, wrapping to the start once. ReplaceText and ReplaceAllText edit inside
 * BeginChange/EndChange blocks and then refocus the box.
 */
using BELRIDOR.FoundationLibrary;
using System.CodeDom;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Xml.Serialization;

namespace BELRIDOR.AppLibrary
{
	public class CustomTextBox : System.Windows.Controls.TextBox, ICommandResponder,IFindTextTarget
	{
        public void Open(IUrl url)
        {
            Text = FileSystem.Default.ReadString(url);
        }

		/// <summary>
		/// Attached property defaulting to true, read and written through the IsSearchable wrapper
		/// below.
		/// </summary>
		public static readonly DependencyProperty IsSearchableProperty = DependencyProperty.RegisterAttached("IsSearchable", typeof(bool), typeof(CustomTextBox), new FrameworkPropertyMetadata((bool)(true), FrameworkPropertyMetadataOptions.None, null, null));

		public bool IsSearchable { get { return (bool)GetValue(CustomTextBox.IsSearchableProperty);} set { SetValue(CustomTextBox.IsSearchableProperty, value); } }

		static object IsSearchableReadCallBack(DependencyObject d, object value)
		{
			return (value);
		}

		public CustomTextBox()
		{

		}

        protected bool OnSpellingToggleEnabledCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Spell checking can't be toggled on a read-only box, and the check mark mirrors
                // its current state.
                cc.IsEnabled = !IsReadOnly;
                cc.IsChecked = SpellCheck.IsEnabled;
                return true;
            }

            SpellCheck.IsEnabled = !SpellCheck.IsEnabled;
            return true;
        }

		protected bool OnEditClearAllCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				return true;
			}
			// BeginChange/EndChange groups the clear into a single change block.
			BeginChange();
			Text = "";
			EndChange();
			Focus();
			return true;
		}

		protected bool OnEditFindLoadSelectionCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				return true;
			}
			new PaneOpenFindPaneCommand().ExecuteOn(this);
			var s = SelectedText;
			if (s == "")
				s = ExtensionMethods_TextBox.GetCurrentWord(this);
			FindTextPane.Current.FindText = s;
			return true;
		}

		protected bool OnEditFindNextCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				// Enabled only while a find pane exists, because running the command forwards it
				// to that pane.
				cc.IsEnabled = FindTextPane.Current != null;
				return true;
			}

			cc.Command.ExecuteOn(FindTextPane.Current);
			return true;
		}

		protected bool OnEditFindReplaceAllCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = FindTextPane.Current != null;
				return true;
			}

			cc.Command.ExecuteOn(FindTextPane.Current);
			return true;
		}

		protected bool OnEditFindReplaceNextCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = FindTextPane.Current != null;
				return true;
			}
			cc.Command.ExecuteOn(FindTextPane.Current);
			return true;
		}

		protected bool OnEditSelectAllCommand(CommandContext cc)
		{
			if (cc.InUpdate)
			{
				cc.IsEnabled = true;
				return true;
			}
			SelectAll();
			Focus();
			return true;
		}

		public bool FindText(IFindTextSource options)
		{
			var findText = options.FindText;

			// The search first runs from the selection start. A match at a different position is
			// selected. Otherwise the search repeats after the selection, and if that fails it
			// wraps to 0. For example, in "ab ab" with 3..5 selected: the search from 3 finds 3,
			// the search from 5 finds nothing, and the wrap finds 0, which is selected.
			int l;
			var found = options.Find(this.Text, this.SelectionStart, out l);
			if (found >= 0 && this.SelectionStart != found)
			{
				this.SelectionStart = found;
				this.SelectionLength = l;
				Focus();
				return true;
			}
			if (this.SelectionStart >= 0)
			{
				found = options.Find(this.Text, this.SelectionStart+this.SelectionLength, out l);
				if (found == -1)
				{
					// A search that already began at 0 has covered the whole text, so there is
					// nothing left to wrap to.
					if (this.SelectionStart == 0)
					{
						Focus();
						return false;
					}
					else
					{
						found = options.Find(this.Text, 0, out l);
						if (found == -1)
						{
							Focus();
							return false;
						}
						// The wrap led back to the current selection, so it is the only match and
						// the call reports false.
						if (found == this.SelectionStart && l == this.SelectionLength)
						{
							Focus();
							return false;
						}
					}
				}
				this.SelectionStart = found;
				this.SelectionLength = l;
			}
			Focus();
			return true;
		}

		public int ReplaceAllText(IFindTextSource options)
		{
			BeginChange();
			// The whole text is replaced in one assignment inside a single change block.
			Text = options.ReplaceAllText(this.Text);
			EndChange();
			Focus();
			return 0;
		}

		public bool ReplaceText(IFindTextSource options)
		{
			// If the selection isn't a match, nothing is replaced; the call only moves to the next
			// match. Repeated calls therefore alternate between finding and replacing.
			if (!options.Matches(SelectedText))
			{
				FindText(options);
				return false;
			}

			BeginChange();
			SelectedText = options.FindReplaceText;
			EndChange();

			FindText(options);
			Focus();
			return true;
		}

        public virtual object GetFirstResponder()
		{
			return this;
		}

		public virtual bool OnCommand(CommandContext cc)
		{
            // Undo and redo go to the command's own system handling, applied to this control.
            if (cc.Command is EditUndoCommand || cc.Command is EditRedoCommand)
                return cc.Command.OnHandleSystemCommand(cc, this);

            if (cc.Command is EditClearAllCommand)
				return OnEditClearAllCommand(cc);
            if (cc.Command is EditSelectAllCommand)
                return OnEditSelectAllCommand(cc);
            if (cc.Command is EditFindLoadSelectionCommand)
                return OnEditFindLoadSelectionCommand(cc);
            if (cc.Command is EditFindNextCommand)
                return OnEditFindNextCommand(cc);
			if (cc.Command is SpellingToggleEnabledCommand)
				return OnSpellingToggleEnabledCommand(cc);

			// Commands not listed here are reported as not handled.
			return false;
		}

		#region IFindTextTarget Members

		bool IFindTextTarget.IsReadOnly
		{
			get { return this.IsReadOnly; }
		}

		#endregion
	}
}
