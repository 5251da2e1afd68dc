/*
 * A data grid listing table patterns with a caption and a preview column. LoadTable fills it from
 * the patterns either defined in or used by TextDocument, with a placeholder row first, then sorts
 * it by caption. SelectedTablePattern maps between the selected row and the pattern it wraps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;
using System.Windows.Media;
using System.Windows.Data;
using System.Collections;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Windows.Markup;

namespace BELRIDOR.AppLibrary
{
    public class TablePatternListDataGridView : ExtendedDataGridView<UITablePattern>
    {
        /// <summary>
        /// Remembers the last list kind passed to LoadTable; null until LoadTable is first called.
        /// </summary>
        public TablePatternList? LoadedList;
        public DependencyObject PrimaryElement;
        public FlowDocument TextDocument { get; set; }

        public TablePattern SelectedTablePattern
        {
            // Walks the rows in order and selects the first whose pattern equals the value
            // (compared with ==). If no row matches, the selection is cleared.
            get { return this.SelectedItem == null ? null : this.SelectedItem.TablePattern; }
            set
            {
                foreach (UITablePattern p in this.Table.Items.Cast<UITablePattern>())
                {
                    if (p.TablePattern == value)
                    {
                        this.SelectedItem = p;
                        return;
                    }
                }

                this.SelectedItem = null;
            }
        }

        public TablePatternListDataGridView()
        {
            this.NoteText = "there are no table patterns available".Paren();
            this.Table.AddColumn("Caption", "Pattern");
            // The preview column is a label bound to each row's Preview property, at least 300
            // wide.
            this.Table.AddXmlDataTemplateColumn("Preview", "Preview", "<Label MinWidth='300' Content='{Binding Preview}' />");
        }

        /// <summary>
        /// Builds a disabled, non-focusable TextBlock element with the given text, and adds an
        /// attribute for each named property that binds to the property of the same name.
        /// </summary>
        private XElement GenerateTextBlockTemplate(string text, params string[] props)
        {
            XElement tb = new XElement("TextBlock");
            tb.SetAttributeValue("Text", text);
            tb.SetAttributeValue("HorizontalAlignment", "Stretch");
            tb.SetAttributeValue("IsEnabled", "False");
            tb.SetAttributeValue("Focusable", "False");

            foreach (string p in props)
            {
                tb.SetAttributeValue(p, "Binding {0}".Fmt(p).Curly());
            }

            return tb;
        }

        /// <summary>
        /// Values other than Used and Defined load nothing, so the grid keeps its previous items.
        /// Sorting by Caption runs in every case.
        /// </summary>
        public void LoadTable(TablePatternList list)
        {
            LoadedList = list;
            switch (list)
            {
                case TablePatternList.Used: this.LoadUsed(); break;
                case TablePatternList.Defined: this.LoadDefined(); break;
            }

            this.Table.SortOn("Caption");
        }

        public void LoadDefined(FlowDocument doc)
        {
            this.TextDocument = doc;
            this.LoadDefined();
        }

        /// <summary>
        /// The grid is cleared first, so a missing document or source dictionary leaves it empty
        /// instead of showing stale rows.
        /// </summary>
        public void LoadDefined()
        {
            this.Table.ItemsSource = null;

            if (this.TextDocument != null && Custom.GetSourceDictionary(TextDocument) != null)
            {
                this.Table.ItemsSource = GetSource(Custom.GetSourceDictionary(TextDocument).EnumerateTablePatterns());
            }
        }

        protected IEnumerable<UITablePattern> GetSource(IEnumerable<UITablePattern> s)
        {
            // A row wrapping null is always yielded first, ahead of the real patterns. The
            // sequence is lazy, so it is enumerated again each time the grid reads it.
            yield return new UITablePattern(null);

            foreach (UITablePattern x in s)
            {
                yield return x;
            }            
        }

        public void LoadUsed()
        {
            this.Table.ItemsSource = null;

            if (this.TextDocument != null && Custom.GetSourceDictionary(TextDocument) != null)
            {
                // Although the used patterns come from the document itself, they are listed only
                // when the document also has a source dictionary.
                this.Table.ItemsSource = GetSource(ExtensionMethods_FlowDocument.EnumerateUsedTablePatterns(TextDocument));
            }
        }
    }
}
