/*
 * Previews a stylesheet by setting SyncValue to its url. The setter loads the XamlResourceFile and
 * builds a FlowDocument with one sample paragraph per style name. Each paragraph is styled from
 * the file's matching resource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    /// <summary>
    /// Shows sample paragraphs of a report stylesheet, the XamlResourceFile whose url is its value
    /// (the report's Stylesheet, StyleSettingsDialogPage), in the paragraph styles a report uses.
    /// </summary>
    public class StylesheetPreview : ContentControl, IValueHolder
    {
        /// <summary>
        /// The order here is the order of the paragraphs in the preview.
        /// </summary>
        static readonly string[] SampleStyles = { "Heading1", "Heading2", "Heading3", "Normal" };

        object _mValue;

        public bool IsReadOnly { get; set; }

        public object SyncValue
        {
            get { return _mValue; }
            set
            {
                _mValue = value;
                // Cleared first, so a value that yields no url leaves the control empty and clears
                // the tooltip.
                Content = null;
                // Accepts an IUrl, or a string that fails IsNull, turned into a Url; anything else
                // counts as no url.
                IUrl url = value as IUrl ?? (value is string && !((string)value).IsNull() ? new Url((string)value) : null);
                ToolTip = url == null ? null : url.ToString();
                if (url == null)
                {
                    return;
                }

                XamlResourceFile file = new XamlResourceFile();
                file.Load(url);
                ResourceDictionary styles = file.AcquireInternal();

                FlowDocument document = new FlowDocument();
                foreach (string name in SampleStyles)
                {
                    Paragraph p = new Paragraph(new Run(name));
                    Style style = styles[name] as Style;
                    // A style is applied only if it exists and targets Paragraph or a base of it,
                    // such as Block. Otherwise the sample keeps default formatting.
                    if (style != null && style.TargetType.IsAssignableFrom(typeof(Paragraph)))
                    {
                        p.Style = style;
                    }
                    document.Blocks.Add(p);
                }
                Content = new FlowDocumentScrollViewer { Document = document };
            }
        }
    }
}
