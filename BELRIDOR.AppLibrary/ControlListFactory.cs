/*
 * Builds WPF flow-document blocks that hold the input controls for one question. Generate branches
 * on ControlType. A Table type is handed to MatrixFactory and yields one block. ListBox and
 * ComboBox get one paragraph holding a single control filled from Items. Text boxes, radio buttons
 * and checkboxes get one paragraph per item. When ControlType is null or Paragraph, each item is
 * instead read as text with {token} markers, which ParseControls turns into text boxes and
 * buttons. AddTo appends whatever Generate returns to a FlowDocument.
 */
namespace BELRIDOR.AppLibrary
    {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using BELRIDOR.FoundationLibrary;

    /// <summary>
    /// A tool for adding input controls to a <see cref="FlowDocument"/>.
    /// </summary>
    public class ControlListFactory
        {
        /// <summary>
        /// Picks the branch Generate takes. Null or typeof(Paragraph) makes each item be parsed as
        /// template text.
        /// </summary>
        public Type ControlType
            {
            get;
            set;
            }

        /// <summary>
        /// One control or list entry is made for each string in this list.
        /// </summary>
        public StringList Items
            {
            get;
            set;
            }

        /// <summary>
        /// Copied to each generated RadioButton's GroupName only when not null. Buttons that share
        /// a group allow only one to be checked.
        /// </summary>
        public string GroupName
            {
            get;
            set;
            }

        /// <summary>
        /// Generate reads this only on the Table path, to choose checkbox or radio-button cells.
        /// </summary>
        public QuestionControlType QuestionType
            {
            get;
            set;
            }

        /// <summary>
        /// Matrix rows, passed to MatrixFactory without change along with MatrixColumns.
        /// </summary>
        public StringList MatrixQuestions
            {
            get;
            set;
            }

        public StringList MatrixColumns
            {
            get;
            set;
            }

        /// <summary>
        /// Constructs an instance of the factory and assigns default values.
        /// </summary>
        public ControlListFactory()
            {
            // Defaults give a radio-button list over an empty item list.
            ControlType = typeof(RadioButton);
            Items = new StringList (StringParseMethod.EscapedPipeAllowEmpty);
            }

        /// <summary>
        /// Constructs an instance of the factory with the given question type and 
        /// a list of options.
        /// </summary>
        public ControlListFactory(QuestionControlType t, StringList options)
            : this()
            {
            // Items is replaced before the switch. A question type the switch does not list keeps
            // the RadioButton default set by the parameterless constructor.
            Items = options;
            QuestionType = t;

            switch (t)
                {
                case QuestionControlType.Checkbox:
                    ControlType = typeof(CheckBox);
                    break;
                case QuestionControlType.ComboBox:
                    ControlType = typeof(ComboBox);
                    break;
                case QuestionControlType.ListBox:
                    ControlType = typeof (ListBox);
                    break;
                case QuestionControlType.RadioButton:
                    ControlType = typeof(RadioButton);
                    break;
                case QuestionControlType.TextBox:
                    ControlType = typeof(TextBox);
                    break;
                case QuestionControlType.MatrixRadioButton:
                case QuestionControlType.MatrixCheckbox:
                    // Both matrix types share the Table marker. QuestionType then tells Generate
                    // which cell control to use.
                    ControlType = typeof(Table);
                    break;
                }
            }

        /// <summary>
        /// Generates a set of controls based on the properties of this class and 
        /// adds them to the given <see cref="FlowDocument"/>.
        /// </summary>
        public List<Block> AddTo(FlowDocument fdoc)
            {
            var b = Generate();
            foreach (var i in b)
                fdoc.Blocks.Add (i);
            // Returns the same block instances it added, so callers can reach the generated
            // controls.
            return b;
            }

        /// <summary>
        /// Generates a set of controls based on the properties of this class.
        /// This method may return more than one block depending on the question
        /// type.
        /// </summary>
        public List<Block> Generate()
            {
            var blocks = new List<Block>();

            if (ControlType == typeof (Table))
                {
                var mif = new MatrixFactory();
                mif.Questions = this.MatrixQuestions;
                mif.Columns = this.MatrixColumns;

                switch (QuestionType)
                    {
                    case QuestionControlType.MatrixCheckbox:
                        mif.ControlType = MatrixControlType.Checkbox;
                        break;
                    case QuestionControlType.MatrixRadioButton:
                        mif.ControlType = MatrixControlType.RadioButton;
                        break;
                    }

                // MatrixFactory returns a single block for the whole matrix.
                blocks.Add (mif.Generate());
                }
            else
                {
                if (ControlType == typeof(ListBox))
                    {
                    var p = new Paragraph();
                    blocks.Add (p);
                    p.SetStyleReference ("Normal");

                    var lb = new ListBox();
                    lb.MinWidth = 100;

                    var ic = new InlineUIContainer();
                    p.Inlines.Add (ic);
                    ic.Child = lb;

                    // Each item becomes one ListBoxItem whose content is the raw string. An empty
                    // Items list leaves an empty list box.
                    foreach (string item in this.Items)
                        {
                        var lbitem = new ListBoxItem();
                        lbitem.Content = item;
                        lb.Items.Add (lbitem);
                        }
                    }
                else if (ControlType == typeof(ComboBox))
                    {
                    var p = new Paragraph();
                    blocks.Add (p);
                    p.SetStyleReference ("Normal");

                    var cb = new ComboBox();
                    cb.MinWidth = 100;

                    var ic = new InlineUIContainer();
                    p.Inlines.Add (ic);
                    ic.Child = cb;

                    foreach (string item in this.Items)
                        {
                        var cbitem = new ComboBoxItem();
                        cbitem.Content = item;
                        cb.Items.Add (cbitem);
                        }
                    }
                else // (ControlType == typeof(TextBox|RadioButton|CheckBox))
                    {
                    // A paragraph is made for every item, empty ones included, and added before
                    // its content is filled.
                    foreach (string item in Items)
                        {
                        // Accounts for empty lines.
                        var p = new Paragraph();
                        blocks.Add (p);
                        p.SetStyleReference ("Normal");

                        Control control = null;

                        if (ControlType == typeof(TextBox))
                            {
                            // For text boxes the item becomes a label Run that sits in front of a
                            // 50-unit-wide box.
                            p.Inlines.Add (new Run (item)
                            {

                            });
                            control = new TextBox
                            {
                                Width = 50
                            };
                            }
                        else if (ControlType == typeof(RadioButton))
                            {
                            var rb = new RadioButton();
                            control = rb;

                            // With no GroupName set, WPF groups radio buttons by their shared
                            // parent. Here each button has its own paragraph.
                            if (this.GroupName != null)
                                rb.GroupName = this.GroupName;

                            rb.Content = item;
                            }
                        else if (ControlType == typeof(CheckBox))
                            {
                            var cb = new CheckBox();
                            control = cb;

                            cb.Content = item;
                            }

                        // A null or Paragraph ControlType treats the item as a template. Otherwise
                        // the control built above is wrapped in an InlineUIContainer so it can sit
                        // inside the paragraph.
                        if (ControlType == null || ControlType == typeof (Paragraph))
                            ParseControls (p, item);
                        else
                            {
                            var ic = new InlineUIContainer();
                            ic.Child = control;
                            p.Inlines.Add (ic);
                            }
                        }
                    }
                }

            return blocks;
            }

        /// <summary>
        /// Walks src with one-character lookahead and collects plain text in s. At '{',
        /// ReadCurlyBlock takes everything through the next '}'. A known token first flushes s as a
        /// Run, then adds its control; {empty} adds nothing. For example, "Name {textbox} ok"
        /// yields Run "Name ", a 75-wide TextBox, then Run " ok".
        /// </summary>
        private void ParseControls (Paragraph p, string src)
            {
            var reader = new StringReader (src);

            var s = new StringBuilder();
            while (reader.Peek() != -1)
                {
                // The code peeks rather than reads so that '{' stays in the reader and
                // ReadCurlyBlock includes it in the token text compared below.
                int intChar = reader.Peek();
                if (intChar == -1)
                    return;

                var c = (char)intChar;
                if (c == '{')
                    {
                    string sBlock = reader.ReadCurlyBlock();
                    // Token matches are exact and case-sensitive, braces included.
                    if (sBlock == "{textbox}")
                        {
                        s = CommitRun (p, s);

                        var tb = new TextBox()
                        {
                            Width = 75
                        };
                        var iic = new InlineUIContainer();
                        iic.Child = tb;
                        p.Inlines.Add (iic);
                        }
                    else if (sBlock == "{textarea}")
                        {
                        s = CommitRun (p, s);

                        // A multi-line box that accepts Enter and shows a scrollbar only when
                        // needed.
                        var ta = new TextBox
                        {
                            Width = 200,
                            Height = 100,
                            AcceptsReturn = true,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                        };
                        var iic = new InlineUIContainer();
                        iic.Child = ta;
                        p.Inlines.Add (iic);
                        }
                    else if (sBlock == "{empty}")
                        {
                        }
                    else if (sBlock == "{next}")
                        {
                        s = CommitRun (p, s);

                        // The button's action name is stored with SetExtendedProperty: "Next"
                        // here, "Submit" and "GotoSubmitPage" for the two buttons below.
                        var pc = new Button();
                        pc.Content = "Continue";
                        pc.SetStyleReference("NextButton");
                        pc.SetExtendedProperty ("Action", "Next");
                        var iic = new InlineUIContainer();
                        iic.Child = pc;
                        p.Inlines.Add (iic);
                        }
                    else if (sBlock == "{submit}")
                        {
                        s = CommitRun (p, s);

                        var pc = new Button();
                        pc.Content = "Submit";
                        pc.SetStyleReference("SubmitButton");
                        pc.SetExtendedProperty ("Action", "Submit");
                        var iic = new InlineUIContainer();
                        iic.Child = pc;
                        p.Inlines.Add (iic);
                        }
                    else if (sBlock == "{finish}")
                        {
                        s = CommitRun (p, s);

                        var pc = new Button();
                        pc.Content = "Finish";
                        pc.SetStyleReference("GotoSubmitPageButton");
                        pc.SetExtendedProperty ("Action", "GotoSubmitPage");
                        var iic = new InlineUIContainer();
                        iic.Child = pc;
                        p.Inlines.Add (iic);
                        }
                    else
                        {
                        // Unrecognised blocks stay as literal text in the current run. So does an
                        // unclosed "{..." at the end of src.
                        s.Append (sBlock);
                        }
                    }
                else
                    {
                    reader.Read();
                    s.Append (c);
                    }
                }

            // Flushes any text after the last token.
            s = CommitRun (p, s);
            }

        /// <summary>
        /// Adds the pending text as a Run and returns a fresh builder. On empty input it returns
        /// the same builder and adds nothing, so callers must reassign s to what it returns.
        /// </summary>
        private static StringBuilder CommitRun (Paragraph p, StringBuilder next)
            {
            if (next.Length > 0)
                {
                Run r = new Run();
                r.Text = next.ToString();

                next = new StringBuilder();
                p.Inlines.Add (r);
                }
            return next;
            }
        }
    }
