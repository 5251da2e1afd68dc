/*
 * A grid of UITransition rows, each with a caption column and a preview column, that lets callers
 * read or set an AnimationFactory by selecting the row wrapping it. LoadTable records which list
 * was asked for, fills the grid through LoadUsed or LoadDefined, then sorts on Caption.
 * LoadDefined needs TextDocument to be set, which its overload does first, and that document must
 * return a source dictionary; otherwise the grid is left empty.
 */
using System.Windows;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Linq;

namespace BELRIDOR.AppLibrary
{
    public class TransitionListDataGridView : ExtendedDataGridView<UITransition>
    {
        public FlowDocument TextDocument { get; set; }
        public AnimationFactory SelectedTransition
        {
            get
            {
                // The getter returns null when no row is selected, instead of dereferencing
                // SelectedItem.
                if (SelectedItem == null)
                {
                    return null;
                }
                return SelectedItem.Transition;
            }
            set
            {
                foreach (var item in Table.Items.Cast<UITransition>())
                {
                    // The object casts force reference comparison, so only the very instance held
                    // by a row matches, not an equal copy.
                    if ((object)item.Transition == (object)value)
                    {
                        SelectedItem = item;
                        return;
                    }
                }
                // If no row wraps the given transition, including when value is null or the table
                // is empty, the selection is cleared.
                SelectedItem = null;
            }
        }

        /// <summary>
        /// LoadedList is null until LoadTable runs, and it keeps the last requested list even when
        /// that list value loads nothing.
        /// </summary>
        public TransitionList? LoadedList;
        public DependencyObject PrimaryElement;

        public TransitionListDataGridView()
        {
            // Both columns are added once in the constructor; the Preview column renders each
            // row's Preview value through an inline XAML label template.
            Table.AddColumn("Caption", "Name");
            Table.AddXmlDataTemplateColumn("Preview", "Preview",
                  "<Label MinWidth='300' Content='{Binding Preview}' />");
        }

        public void LoadTable(TransitionList list)
        {
            LoadedList = list;
            switch (list)
            {
                case TransitionList.Used:
                    LoadUsed();
                    break;
                case TransitionList.Defined:
                    LoadDefined();
                    break;
                // Any other list value leaves ItemsSource untouched, but the sort below still
                // runs.
                default:
                    break;
            }
            Table.SortOn("Caption");
        }
        public void LoadDefined(FlowDocument doc)
        {
            TextDocument = doc;
            LoadDefined();
        }
        public void LoadDefined()
        {
            // ItemsSource is cleared first, so rows from an earlier load vanish even when the
            // document checks below fail.
            Table.ItemsSource = null;
            if (TextDocument != null &&
                 TextDocument.GetSourceDictionary() != null)
            {
                List<UITransition> items = new List<UITransition>();
                // The defined list is this fixed set of five names, each wrapped in a new
                // UITransition, so every load creates fresh row objects.
                foreach (var name in new string[] { "Fade", "Push Right", "Push Left", "Push Up", "Push Down" })
                {
                    items.Add(new UITransition(name));
                }
                Table.ItemsSource = items;
            }
        }
        public void LoadUsed()
        {
            Table.ItemsSource = null;
            if (TextDocument != null)
            {
                TextDocument.GetSourceDictionary();
            }
        }

    }
}
