/*
 * Fallback pane that only shows a read-only-style message naming the pane it stands in for, with
 * auto-focus and the toolbar turned off.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using Binding = System.Windows.Data.Binding;
using BELRIDOR.FoundationLibrary;

#endregion

namespace BELRIDOR.AppLibrary
{
    public class UnsupportedPane : Pane
    {
        TextBox TextBox { get; set; }

        public UnsupportedPane()
        {
            DesiredDock = PaneDockStyle.Left;
            Title = "Unsupported Window";
            EnableAutoFocus = false;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            // Set after the base initialization so this value is not changed by it.
            EnableToolBar = false;
        }

        protected override UIElement CreateContentControl()
        {
            // The message inserts the pane's Name through Fmt, so Name must already be set when
            // the content is created.
            var tbx_0 = TextBox = new TextBox
            {
                Text =
                    "Oops, something bad happened, this application does not support the \"{0}\" pane/window"
                        .Fmt(Name),
                TextWrapping = TextWrapping.WrapWithOverflow
            };

            return tbx_0;
        }

        protected override void InitializeToolBar(CustomToolBar item)
        {
            base.InitializeToolBar(item);
        }
    }
}
