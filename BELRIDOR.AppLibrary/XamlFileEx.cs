/*
 * Renders a bracket mini-markup into WPF inlines. AddFormat(string) turns newlines into [br/],
 * XML-escapes the text, and converts only the known bracket tags and their closings to XML tags.
 * It then parses the result under a "root" element and hands the tree to the XNode overload, which
 * walks it recursively. Elements map to LineBreak, coloured Span, Bold, Italic or Hyperlink, and
 * text nodes become Runs. Children are added to the new element's Inlines, so nesting is
 * preserved.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_InlineCollection
    {

        /// <summary>
        /// Replaces the collection's content with the formatted text.
        /// </summary>
        public static void SetFormat(this InlineCollection coll, string argtext, IUrl baseurl = null)
        {
            coll.Clear();
            AddFormat(coll, argtext, baseurl);
        }

        public static void AddFormat(this InlineCollection coll, string argtext, IUrl baseurl)
        {
            string text = argtext;

            text = text.Replace("\r\n", "[br/]");
            text = text.Replace("\n", "[br/]");
            string[] formatTexts = new string[] { "[br/]", "[l]", "[lp]", "[b]", "[i]", "[red]", "[green]", "[blue]" };
            // Since newlines were already turned into [br/], any multi-line text takes this path;
            // only single-line text without tags is added as one plain string.
            if (formatTexts.Any(c => text.Contains(c)))
            {
                // Escaping first means only the listed tags become markup; other angle brackets
                // stay literal text.
                text = text.ToXmlEscaped();
                foreach (string t in formatTexts)
                {
                    String closing = ("[/" + t.Substring(1));

                    string b = t;
                    b = b.Replace("[", "<");
                    b = b.Replace("]", ">");
                    text = text.Replace(t, b);
                    b = closing;
                    b = b.Replace("[", "<");
                    b = b.Replace("]", ">");
                    text = text.Replace(closing, b);



                }
                // xml:space='preserve' keeps the whitespace between tags; "a [b]x[/b]" becomes a
                // Run "a " followed by a Bold holding "x".
                text = "<root xml:space='preserve'>" + text + "</root>";

                XElement xe;
                try
                {
                    xe = XElement.Parse(text);
                }
                catch (System.Xml.XmlException)
                {
                    // Unbalanced tags make parsing fail, and the original text is shown
                    // unformatted.
                    coll.Add(argtext);
                    return;
                }
                AddFormat(coll, xe, baseurl);
                return;

            }
            coll.Add(text);

        }

        /// <summary>
        /// Adds one node; for formatting elements coll is switched to the new inline's Inlines, so
        /// the loop at the end nests the children inside it. The "root" element only passes its
        /// children through.
        /// </summary>
        public static void AddFormat(this InlineCollection coll, XNode root, IUrl baseurl)
        {
            var xel = root as XElement;
            if (xel != null)
            {
                if (xel.Name != "root")
                {

                    if (xel.Name == "br")
                    {
                        var run = new LineBreak();
                        coll.Add(run);
                    }
                    else if (xel.Name == "red")
                    {
                        var span = new Span();
                        span.Foreground = Brushes.Red;
                        coll.Add(span);
                        coll = span.Inlines;
                    }
                    else if (xel.Name == "green")
                    {
                        var span = new Span();
                        span.Foreground = Brushes.Green;
                        coll.Add(span);
                        coll = span.Inlines;
                    }
                    else if (xel.Name == "blue")
                    {
                        var span = new Span();
                        span.Foreground = Brushes.Blue;
                        coll.Add(span);
                        coll = span.Inlines;
                    }
                    else if (xel.Name == "b")
                    {
                        var span = new Bold();
                        coll.Add(span);
                        coll = span.Inlines;
                    }
                    else if (xel.Name == "i")
                    {
                        var span = new Italic();
                        coll.Add(span);
                        coll = span.Inlines;
                    }
                    else if (xel.Name == "lp")
                    {
                        // [lp] makes a Hyperlink without a NavigateUri.
                        var link = new Hyperlink();
                        coll.Add(link);
                        coll = link.Inlines;
                    }


                    else if (xel.Name == "l")
                    {
                        string ax = xel.Value;
                        // These placeholder values are shown as plain text with no link.
                        if (ax == SharedStrings.NoSelection || ax == "(not set)" || ax == "(direct)")
                        {
                            var run = new Run();
                            run.Text = xel.Value;
                            coll.Add(run);
                            return;

                        }
                        // Without a base URL the link text is rendered unlinked.
                        if (baseurl == null || baseurl.IsEmpty)
                        {
                            foreach (var xd in xel.Nodes())
                                AddFormat(coll, xd, baseurl);
                            return;
                        }
                        if (!ax.StartsWith("http") && !ax.StartsWith("https"))
                        {

                            if (ax.StartsWith("/"))
                            {
                                if (baseurl == null)
                                {
                                    foreach (var xd in xel.Nodes())
                                        AddFormat(coll, xd, baseurl);
                                    return;

                                }

                                ax = baseurl.ToString() + ax;
                                ax = "http://" + ax;
                            }
                            else
                            {
                                ax = "http://" + ax;
                            }
                        }
                        // If the value is not a valid absolute URI, the children are rendered
                        // without a link.
                        try
                        {
                            var link = new Hyperlink();
                            link.NavigateUri = new Uri(ax, UriKind.Absolute);
                            coll.Add(link);
                            coll = link.Inlines;
                        }
                        catch (System.Exception e)
                        {
                            foreach (var xd in xel.Nodes())
                                AddFormat(coll, xd, baseurl);
                        }
                    }
                    else
                    {


                        // Element names outside the handled set throw.
                        throw new NotImplementedException();
                    }
                }
                foreach (var xd in xel.Nodes())
                    AddFormat(coll, xd, baseurl);
                return;

            }
            var xt = root as XText;
            if (xt != null)
            {
                var run = new Run();
                run.Text = xt.Value;
                coll.Add(run);
                return;

            }
            // Node kinds other than elements and text throw.
            throw new NotImplementedException();


        }
    }
}
