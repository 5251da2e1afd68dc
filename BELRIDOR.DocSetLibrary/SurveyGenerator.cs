/*
 * Turns a plain text survey description into survey pages. Parse splits the source into sections
 * at lines that begin with seven dashes and hands each section to CommitSection. CommitSection
 * reads a title line, a question line, an optional control marker and the answer lines, builds a
 * XAML flow document from them and saves it in ContentFolder. Each saved page is added to TocFile
 * and to GeneratedFiles.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public class SurveyGenerator : ImporterBase
    {
        public SurveyGenerator(UIElement owner)
            : base(owner)
        {
        }

        protected override void Parse(IUrl infile)
        {
            TextFile src = new TextFile();
            src.Load(infile);

            List<TextFileLine> lines = new List<TextFileLine>();
            // Lines before the first dash line are collected but then cleared unsaved, since
            // firsthit is still false there; a file with no dash line at all is committed whole as
            // one section.
            bool firsthit = false;
            foreach (TextFileLine line in src.Lines)
            {
                if (line.Source.StartsWith("-------"))
                {
                    if (firsthit) CommitSection(lines);
                    lines.Clear();
                    firsthit = true;
                }
                else
                {
                    lines.Add(line);
                }
            }
            // The last section has no closing dash line, so it is committed after the loop.
            CommitSection(lines);
            lines.Clear();
        }

        /// <summary>
        /// The first line with content becomes h1, used as page title and file name, and the second
        /// becomes h2, the question text; a marker line may follow to choose the control, and the
        /// remaining lines are the answers.
        /// </summary>
        void CommitSection(List<TextFileLine> section)
        {
            string h1 = null;
            string h2 = null;
            Type dest = null;

            XamlPageFile topicFile = new XamlPageFile();
            XElement topicRoot = topicFile.AcquireFlowDocument();

            StringList qMatrixHeaders = new StringList();
            StringList questions = new StringList();
            StringList qRemains = new StringList();
            MatrixControlType controlType = MatrixControlType.RadioButton;

            foreach (TextFileLine line in section)
            {
                if (line.Source.IsNull())
                {
                    // In a matrix section the first blank line after some entries turns them into
                    // column headers, and later lines become the row questions: "Matrix:Radio",
                    // "Good", "Poor", "", "Speed", "Price" gives columns Good and Poor and rows
                    // Speed and Price.
                    if (questions.Count > 0 && qMatrixHeaders.Count == 0 && dest == typeof(Table))
                    {
                        qMatrixHeaders = questions.Clone();
                        questions.Clear();
                    }
                }
                else if (h1 == null)
                {
                    h1 = line.Source;
                }
                else if (h2 == null)
                {
                    h2 = line.Source;
                }
                else
                {
                    // Markers are only looked for until one matches, and the matching line itself
                    // is skipped; after that, every line is an answer even if it looks like a
                    // marker.
                    if (dest == null)
                    {
                        if (line.Source.StartsWithIgnoreCase("Radio:"))
                        {
                            dest = typeof(RadioButton);
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Checkbox:"))
                        {
                            dest = typeof(CheckBox);
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Listbox:"))
                        {
                            dest = typeof(ListBox);
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Combobox:"))
                        {
                            dest = typeof(ComboBox);
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Matrix:Radio"))
                        {
                            dest = typeof(Table);
                            controlType = MatrixControlType.RadioButton;
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Matrix:Checkbox"))
                        {
                            dest = typeof(Table);
                            controlType = MatrixControlType.CheckBox;
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Matrix:TextBox"))
                        {
                            dest = typeof(Table);
                            controlType = MatrixControlType.TextBox;
                            continue;
                        }
                        // The specific matrix markers are tested first, so a bare "Matrix:" keeps
                        // the RadioButton default set above.
                        if (line.Source.StartsWithIgnoreCase("Matrix:"))
                        {
                            dest = typeof(Table);
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Textbox:"))
                        {
                            dest = typeof(TextBox);
                            continue;
                        }
                        if (line.Source.StartsWithIgnoreCase("Text:"))
                        {
                            dest = typeof(Paragraph);
                            continue;
                        }
                    }
                    if (dest != null)
                    {
                        questions.Add(line.Source);
                    }
                    else
                    {
                        qRemains.Add(line.Source);
                    }
                }
            }

            // A section whose lines are all blank produces no page.
            if (h1 == null) return;

            // push the headline out
            {
                XElement question = topicRoot.AcquireElement("Paragraph");
                question.Value = h2;
                question.SetXamlStyleName("Question");
                
                // now we can add the items depending on the type
                if (dest == typeof(Table))
                {
                    MatrixFactory f = new MatrixFactory();
                    f.Columns = qMatrixHeaders;
                    f.Questions = questions;
                    f.ControlType = controlType;
                    Table table = f.Generate();
                    // The generated WPF table is serialized to XAML text and parsed back so it can
                    // be appended to the XML flow document.
                    XElement dom = XElement.Parse(XamlWriter.Save(table));
                    topicRoot.Add(dom);
                }
                else if (dest == typeof(RichTextBox))
                {
                    XElement blockHeadline = topicRoot.AcquireElement("Paragraph");
                    blockHeadline.Value = h1;
                    blockHeadline.SetXamlStyleName("Normal");

                    XElement XAMLHost = topicRoot.AcquireElement("TextBox");
                    XAMLHost.SetAttributeValue("AcceptsReturn", true);
                    XAMLHost.SetAttributeValue("MinHeight", 120);

                    blockHeadline.Add(XAMLHost);
                }
                else
                {
                    // add the items
                    ControlListFactory t = new ControlListFactory();
                    t.Items = questions;
                    t.ControlType = dest;
                    t.GroupName = null;
                    // With no marker, dest stays null, and the lines kept in qRemains become the
                    // items instead of the empty question list.
                    if (dest == null) t.Items = qRemains;

                    List<Block> blocks = t.Generate();
                    foreach (Block block in blocks)
                    {
                        XElement dom = XElement.Parse(XamlWriter.Save(block));
                        topicRoot.Add(dom);
                    }
                }

                // write the page and publish it
                Url topicUrl = ContentFolder.AddFile(h1.ToFileName(), FileExtensions.RalrarexTopic.DefaultExtension).ToUrl();
                // The page is saved under ContentFolder with a file name made from h1, then listed
                // in the table of contents and in GeneratedFiles.
                topicUrl.Title = h1;
                topicFile.Save(topicUrl);
                TocFile.AddEntry(topicUrl);
                GeneratedFiles.Add(topicUrl);
            }
        }
    }
}
