/*
 * Edits a chart's column options as text and stores them as XML in the analytics file. The grid
 * builds one labelled text box per option. Each box's Tag holds the name of its XML element, and
 * SyncValue turns the boxes into a ColumnChartOptions element and fills them back from one.
 * AnalyticsEditor reads and replaces that element under the file's root, compares it with the
 * page's value, and applies the page's value. The TextBox extensions parse entries as numbers and
 * report non-positive ones in a message box titled with the program name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// A two-column grid with labels in column 0 and text boxes in column 1, one row per option.
    /// </summary>
    public class ColumnChartOptions : Grid, IValueHolder
    {
        public TextBox LabelPad { get; private set; }
        public TextBox LabelSpacing { get; private set; }
        public TextBox TickSize { get; private set; }
        public TextBox ShadowAngle { get; private set; }
        public TextBox BarWidth { get; private set; }
        public TextBox AreaWidth { get; private set; }
        public TextBox BarSpacing { get; private set; }
        public TextBox BarThresholdWidth { get; private set; }
        public TextBox MinBarHeight { get; private set; }
        public TextBox MaximumNumberOfSections { get; private set; }

        public string LabelPadValue { get { return LabelPad.Text; } }
        public string LabelSpacingValue { get { return LabelSpacing.Text; } }
        public string TickSizeValue { get { return TickSize.Text; } }
        public string ShadowAngleValue { get { return ShadowAngle.Text; } }
        public string BarWidthValue { get { return BarWidth.Text; } }
        public string AreaWidthValue { get { return AreaWidth.Text; } }
        public string BarSpacingValue { get { return BarSpacing.Text; } }
        public string BarThresholdWidthValue { get { return BarThresholdWidth.Text; } }
        public string MinBarHeightValue { get { return MinBarHeight.Text; } }
        public string MaximumNumberOfSectionsValue { get { return MaximumNumberOfSections.Text; } }

        public bool IsReadOnly { get; set; }

        public ColumnChartOptions()
        {
            // The label column sizes to its widest label, and the second column, left at its
            // default star width, gives the text boxes the remaining width.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition());
            LabelPad = Add("LabelPad", "Label padding");
            LabelSpacing = Add("LabelSpacing", "Label spacing");
            TickSize = Add("TickSize", "Tick size");
            ShadowAngle = Add("ShadowAngle", "Shadow angle");
            BarWidth = Add("BarWidth", "Bar width");
            AreaWidth = Add("AreaWidth", "Area width");
            BarSpacing = Add("BarSpacing", "Bar spacing");
            // The element name is the Tag "BarThreshold", not the property name, so the stored XML
            // uses <BarThreshold>.
            BarThresholdWidth = Add("BarThreshold", "Bar threshold");
            MinBarHeight = Add("MinBarHeight", "Minimum bar height");
            MaximumNumberOfSections = Add("MaximumNumberOfSections", "Maximum number of sections");
        }

        /// <summary>
        /// Each call appends an auto-height row, so the first call fills row 0 and the tenth fills
        /// row 9. The TextBlock goes in column 0, and the returned TextBox goes in column 1 with
        /// its element name in Tag.
        /// </summary>
        TextBox Add(string name, string label)
        {
            int row = RowDefinitions.Count;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var l = new TextBlock { Text = label, Margin = new Thickness(0, 2, 8, 2), VerticalAlignment = VerticalAlignment.Center };
            var t = new TextBox { Tag = name, Margin = new Thickness(0, 2, 0, 2) };
            SetRow(l, row);
            SetRow(t, row);
            SetColumn(t, 1);
            Children.Add(l);
            Children.Add(t);
            return t;
        }

        public object SyncValue
        {
            get
            {
                var options = new XElement("ColumnChartOptions");
                // OfType skips the TextBlock labels, and the children come back in the order Add
                // created them, so the elements keep the on-screen order.
                foreach (TextBox t in Children.OfType<TextBox>())
                {
                    if (!t.Text.IsNull())
                    {
                        // Text is trimmed, so a box holding " 4 " yields <LabelPad>4</LabelPad>.
                        options.Add(new XElement((string)t.Tag, t.Text.Trim()));
                    }
                }
                return options;
            }
            set
            {
                var options = value as XElement;
                foreach (TextBox t in Children.OfType<TextBox>())
                {
                    // A null or non-XElement value, or a missing child element, leaves that box
                    // empty.
                    XElement e = options == null ? null : options.Element((string)t.Tag);
                    t.Text = e == null ? "" : e.Value;
                }
            }
        }
    }

    public interface BagEditor
    {
        bool ChartSettingsAreEqual(ChartSettingsPageContent content);
        void ApplyChartSettings(ChartSettingsPageContent content);
    }

    public abstract partial class AnalyticsEditor : BagEditor
    {
        public XElement ColumnChartOptions
        {
            // Returns the first ColumnChartOptions child of the root, or null when no file is
            // loaded.
            get { return AnalyticsFile == null ? null : AnalyticsFile.Root.Element("ColumnChartOptions"); }
            set
            {
                if (AnalyticsFile == null)
                {
                    return;
                }
                // All existing copies are removed first, so the file never holds more than one.
                AnalyticsFile.Root.Elements("ColumnChartOptions").Remove();
                // An element with no children removes the options from the file rather than
                // storing an empty element.
                if (value != null && value.HasElements)
                {
                    // Stores a copy, so the page's element is not attached to the file.
                    AnalyticsFile.Root.Add(new XElement(value));
                }
            }
        }

        public bool ChartSettingsAreEqual(ChartSettingsPageContent content)
        {
            var page = (XElement)content.sync_ColumnChartOptions.SyncValue;
            // A missing element counts as an empty one, so an empty page matches a file without
            // options. DeepEquals also compares child order and names.
            var file = ColumnChartOptions ?? new XElement("ColumnChartOptions");
            return XNode.DeepEquals(page, file);
        }

        public void ApplyChartSettings(ChartSettingsPageContent content)
        {
            ColumnChartOptions = (XElement)content.sync_ColumnChartOptions.SyncValue;
        }
    }

    public class Pair<T1, T2>
    {
        public T1 First { get; set; }
        public T2 Second { get; set; }

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }

    public static class ExtensionMethods_ChartSettingsTextBox
    {
        public static double? GetDoubleValueFromControl(this TextBox self)
        {
            double d;
            // Invariant culture is tried first, so "1.5" parses everywhere. Under a comma-decimal
            // culture "1,5" fails the invariant parse and then gives 1.5. Null text becomes "" and
            // returns null.
            string s = (self.Text ?? "").Trim();
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
            {
                return d;
            }
            return null;
        }

        /// <summary>
        /// Zero, negative or unparsable text shows an error naming name.Second and the raw text,
        /// then returns false. For example, "0" gives false and "3" gives true.
        /// </summary>
        public static bool HasPositiveValue(this TextBox self, Pair<string, string> name)
        {
            double? d = self.GetDoubleValueFromControl();
            if (d != null && d.Value > 0)
            {
                return true;
            }
            MessageDialog.ShowLocalized("{0} must be a number above zero: '{1}'.".Fmt(name.Second, self.Text), MessageBoxImage.Error);
            return false;
        }
    }

    public static class MessageDialog
    {
        public static MessageBoxResult ShowLocalized(string message, MessageBoxImage image)
        {
            // The box has only an OK button and uses GlobalVariables.ProgramTitle as its caption.
            return MessageBox.Show(message, GlobalVariables.ProgramTitle, MessageBoxButton.OK, image);
        }
    }
}
