/*
 * Dialog page that shows the application's resources as a lazily filled tree. Walk adds a root for
 * CustomApplication.CurrentResources and calls Load for each key and each merged dictionary. Load
 * adds a node headed "key = type: value", or "Dictionary: source" for nested dictionaries, which
 * also get an untagged placeholder child so the node shows an expander. On first expansion
 * OnItemExpanded swaps the placeholder for that dictionary's entries, again through Load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public partial class WalkResourcesDialogPage : DialogPage<CustomTreeView>
    {

        public WalkResourcesDialogPage()
        {
            InitializeComponent();
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();

            this.MinHeight = 200;
            this.MinWidth = 200;

        }

        void Load(object el, object key, TreeViewItem root)
        {
            var item = new CustomTreeViewItem();
            item.Tag = el;
            // For a dictionary this header is overwritten just below; el must not be null, since
            // GetType is called on it.
            item.Header = key + " = " + el.GetType().ToString() + ": " + el.ToString();
            root.Items.Add(item);
            if (el is ResourceDictionary)
            {
                var dict = el as ResourceDictionary;
                item.Header = "Dictionary: " + dict.Source;
            }
            // The handler is attached to every node but only does work for nodes whose first child
            // is the placeholder.
            item.Expanded += OnItemExpanded;
            if (el is ResourceDictionary)
            {
                // The placeholder's null Tag is what marks the node as not yet filled.
                var item2 = new System.Windows.Controls.TreeViewItem();
                item.Items.Add(item2);
            }
        }

        void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            var item = (System.Windows.Controls.TreeViewItem)sender;
            // Expanded bubbles, so this also runs for ancestors when a descendant expands; a
            // filled node's first child carries a Tag, so it is not rebuilt.
            var item1 = (System.Windows.Controls.TreeViewItem)item.Items[0];
            var dict = item.Tag as ResourceDictionary;
            if (item1.Tag == null)
            {
                item.Items.Clear();
                // Keys come before merged dictionaries, in the same order Walk uses.
                foreach (var one in dict.Keys)
                {
                    var o = dict[one];
                    Load(o, one, item);
                }
                foreach (ResourceDictionary one in dict.MergedDictionaries)
                {
                    // Merged dictionaries have no key, so an empty string is passed; their header
                    // is replaced with the source anyway.
                    Load(one, "", item);
                }
            }
        }

        public void Walk()
        {
            // The root is filled immediately rather than on expansion and has no Expanded handler.
            var dict = BELRIDOR.AppLibrary.CustomApplication.CurrentResources; 

            var item = new CustomTreeViewItem();
            item.Tag = dict;
            item.Header = "Application.Current.Resources";
            Content.Items.Add(item);
            foreach (var one in dict.Keys)
            {
                var o = dict[one];
                Load(o, one, item);
            }
            foreach (ResourceDictionary one in dict.MergedDictionaries)
            {
                Load(one, "", item);
            }
        }
    }
}
