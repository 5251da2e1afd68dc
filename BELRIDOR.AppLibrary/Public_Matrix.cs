/*
 * Builds a question matrix as a WPF flow-document Table, with a header row of answer columns and,
 * for each question, a row holding one input control per column. The settings ControlType, Columns
 * and Questions are written to the table's extended properties under the same keys the Table
 * constructor reads. A factory built from an existing table can therefore regenerate that table in
 * place. The static helpers attach drop-down menus of preset lists to a button, and picking an
 * entry fills a TextBox with one entry per line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;
using System.Linq;

namespace BELRIDOR.AppLibrary
{
    public class MatrixFactory
    {
        public MatrixControlType ControlType { get; set; }
        public StringList Columns { get; set; }
        public StringList Questions { get; set; }
        public Table Table { get; set; }

        /// <summary>
        /// Defaults to radio buttons and two lists created with no items. Table stays null, so
        /// Generate creates a new table.
        /// </summary>
        public MatrixFactory()
        {
            ControlType = MatrixControlType.RadioButton;
            Columns = new StringList(StringParseMethod.EscapedPipeAllowEmpty);
            Questions = new StringList(StringParseMethod.EscapedPipeAllowEmpty);
        }

        /// <summary>
        /// Reads back the keys that Generate writes. Changing a key name on only one side would
        /// make a reloaded table come back without its settings.
        /// </summary>
        public MatrixFactory(Table t)
        {
            this.Table = t;
            ControlType = t.GetExtendedPropertyEnum<MatrixControlType>("MatrixControlType");
            Columns = t.GetExtendedPropertyList("MatrixColumns");
            Questions = t.GetExtendedPropertyList("MatrixQuestions");
        }

        public Table Generate()
        {
            // A new table gets the MatrixTable style. An existing table is reused and keeps its
            // own style.
            if ( Table == null )
            {
                Table = new Table();
                Table.SetStyleReference("MatrixTable");
            }
            // Settings are stored before the rebuild, so the table always carries what is needed
            // to recreate this factory from it.
            Table.SetExtendedProperty("ControlType", "Matrix");
            Table.SetExtendedProperty("MatrixControlType", ControlType);
            Table.SetExtendedProperty("MatrixColumns", Columns.ToString(StringParseMethod.EscapedPipeAllowEmpty));
            Table.SetExtendedProperty("MatrixQuestions", Questions.ToString(StringParseMethod.EscapedPipeAllowEmpty));


            // Clearing first makes regeneration replace the earlier layout rather than append to
            // it.
            Table.RowGroups.Clear();
            Table.Columns.Clear();

            foreach ( string column in Columns )
            {
                var tc = new TableColumn();
                tc.SetExtendedProperty("MatrixColumn", column);
                Table.Columns.Add(tc);
            }



            // The first group holds only the header row, and the second holds one row per
            // question.
            var trg1 = new TableRowGroup();
            Table.RowGroups.Add(trg1);
            var trg2 = new TableRowGroup();
            Table.RowGroups.Add(trg2);

            TableRow tr;

            // Add the header row
            tr = new TableRow();
            tr.SetStyleReference("MatrixHeaderRow");
            trg1.Rows.Add(tr);

            // The blank first header cell sits above the column of question-text cells.
            var tc0 = new TableCell();
            tc0.Blocks.Add(new Paragraph());
            tr.Cells.Add(tc0);

            foreach ( string text in  Columns)
            {
                var tr1 = new Run();
                tr1.Text = text;
                var p = new Paragraph();
                p.Inlines.Add(tr1);

                var tc = new TableCell();
                tc.SetStyleReference("MatrixHeaderCell");
                tc.Blocks.Add(p);
                tr.Cells.Add(tc);
            }

            // Example: with Columns "Yes" and "No" and two questions, this adds two rows of three
            // cells each: the question text, then one control per column.
            foreach ( string question in Questions )
            {
                // Add the question row
                tr = new TableRow();
                trg2.Rows.Add(tr);
                tr.SetExtendedProperty("MatrixQuestion", question);

                var tQc = new TableCell();
                tQc.SetStyleReference("MatrixQuestionCell");
                tr.Cells.Add(tQc);

                var tQr1 = new Run();
                tQr1.Text = question;
                var tQp = new Paragraph();
                tQp.Inlines.Add(tQr1);
                tQc.Blocks.Add(tQp);

                foreach ( string column in Columns )
                {
                    // Table cells hold blocks, not controls, so each control is hosted in an
                    // InlineUIContainer inside a Paragraph.
                    var uic = new InlineUIContainer();
                    var p = new Paragraph();
                    p.Inlines.Add(uic);

                    var ctrl = CreateControl();
                    uic.Child = ctrl;

                    // The container name combines column and question through ToIdentifier. The
                    // control also carries both values as extended properties.
                    uic.Name = ("Cell." + column + "." + question).ToIdentifier();
                    ctrl.SetExtendedProperty("MatrixQuestion", question);
                    ctrl.SetExtendedProperty("MatrixColumn", column);
                    // All radio buttons in a question row share GroupName "Group." plus the
                    // question, so selecting one clears the others in that row only.
                    if ( ctrl is RadioButton )
                    {
                        var rb = ctrl as RadioButton;
                        rb.GroupName = "Group." + question;
                    }

                    var tc = new TableCell();
                    tc.SetStyleReference("MatrixAnswerCell");
                    tc.Blocks.Add(p);
                    tr.Cells.Add(tc);
                }
            }
            return Table;
        }

        /// <summary>
        /// Maps ControlType to a new control. Any unmatched value falls back to a radio button, and
        /// text boxes get a fixed width of 50.
        /// </summary>
        public Control CreateControl()
        {
            switch ( ControlType )
            {
                case MatrixControlType.RadioButton:
                    return new RadioButton();

                case MatrixControlType.Checkbox:
                    return new CheckBox();

                case MatrixControlType.TextBox:
                    return new TextBox() { Width = 50 };

                default:
                    return new RadioButton();
            }
        }

        /// <summary>
        /// Does nothing if the button already has a context menu, so repeated calls add neither a
        /// second menu nor a second Click handler. Clicking the button opens the menu below it.
        /// </summary>
        public static void AttachLibraryBehavior(Button x, TextBox textbox)
        {
            if ( x.ContextMenu == null )
            {
                var menu = new ContextMenu();
                x.ContextMenu = menu;
                menu.PlacementTarget = x;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // AddLibrary reads the target TextBox from menu.Tag when it builds each item, so
                // Tag must be set before any item is added.
                menu.Tag = textbox;

                AddLibraryHeader(menu, "Yes / No");
                AddLibrary(menu, "Yes / No", "Yes / No");
                AddLibrary(menu, "Yes / No / Maybe", "Yes / No / Maybe");
                AddLibrary(menu, "Yes / No / NA", "Yes / No / NA");

                AddLibraryHeader(menu, "Rating Scale");
                AddLibrary(menu, "Poor - Excellent", "Poor / Below Average / Average / Good / Excellent");
                AddLibrary(menu, "Disagree - Agree", "Strongly Disagree / Disagree / Undecided / Agree / Strongly Agree");
                AddLibrary(menu, "Dissatisfied - Satisfied", "Very Dissatisfied / Not Satisfied / Neutral / Satisfied / Very Satisfied");
                AddLibrary(menu, "Unlikely - Likely", "Very unlikely / Unlikely / Neither likely nor unlikely / Likely / Very likely");
                AddLibrary(menu, "1 - 5", "1 / 2 / 3 / 4 / 5");
                AddLibrary(menu, "1 - 10", "1 / 2 / 3 / 4 / 5 / 6 / 7 / 8 / 9 / 10");
                x.Click += (a,b) => { x.ContextMenu.IsOpen = true; };
            }
        }

        /// <summary>
        /// Follows the same pattern as AttachLibraryBehavior, but offers one preset set of
        /// questions instead of answer scales.
        /// </summary>
        public static void AttachSampleBehavior(Button x, TextBox textbox)
        {
            if ( x.ContextMenu == null )
            {
                var menu = new ContextMenu();
                x.ContextMenu = menu;
                menu.PlacementTarget = x;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                menu.Tag = textbox;

                AddLibrary(menu, "How likely...", "How likely are you to purchase from us again? / How likely are you to recommend our site to a friend?");
                x.Click += (a,b) => { x.ContextMenu.IsOpen = true; };
            }
        }

        /// <summary>
        /// Adds a bold section title. With IsHitTestVisible set to false, the item does not react
        /// to the mouse.
        /// </summary>
        public static void AddLibraryHeader(ContextMenu menu, string text)
        {
            var mi = new MenuItem();
            mi.Tag = text;
            mi.Header = mi.Tag;
            mi.IsHitTestVisible = false;
            mi.FontWeight = FontWeights.Bold;
            menu.Items.Add(mi);
        }

        /// <summary>
        /// Adds an indented item. When clicked, it splits data with StringParseMethod.Path and
        /// writes the parts into the menu's TextBox, joined by Environment.NewLine.
        /// </summary>
        public static void AddLibrary(ContextMenu menu, string text, string data)
        {
            var tb = menu.Tag as TextBox;
            var mi = new MenuItem();
            mi.Tag = data;
            mi.Header = "    " + text;
            mi.Click += (a,b) =>
                {
                    var sl = new StringList(data, StringParseMethod.Path);
                    tb.SetControlValue(sl.ToString(Environment.NewLine));
                };
            menu.Items.Add(mi);
        }
    }
}
