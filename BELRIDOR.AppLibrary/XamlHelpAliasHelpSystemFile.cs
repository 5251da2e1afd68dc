/*
 * Help system file rooted at AliasDatabase that maps alias names to URLs. Cache reads each Map
 * element's Name and NavigateUri into Map. Uncache rewrites the root's children from Map, storing
 * each URL relative to SourceUrl.
 */
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;
using System.Collections.Generic;

namespace BELRIDOR.AppLibrary
{
    public class XamlHelpAliasHelpSystemFile : HelpSystemFile
    {
        public override string RootTag
        {
            get
            {
                return "AliasDatabase";
            }
        }

        public Dictionary<string, IUrl> Map { get; private set; }

        protected override void Cache()
        {
            // A fresh dictionary on each Cache call replaces any unsaved edits to Map.
            Map = new Dictionary<string, IUrl>();
            foreach (var one in Root.XElements("Map"))
            {
                var name = one.GetString("Name", null);
                // Elements without a Name are skipped; for a repeated Name the later element wins.
                if (!name.IsNull())
                {
                    // NavigateUri is resolved against ContentFolder, while Uncache writes it
                    // relative to SourceUrl.
                    var navigateUri = one.GetUrl("NavigateUri", this.ContentFolder );
                    Map[name] = navigateUri;
                }
            }
        }

        protected override void Uncache()
        {
            base.Uncache();
            // Every existing child is removed, so anything under the root other than Map entries
            // is lost on write.
            Root.RemoveNodes();

            foreach (var one in Map)
            {
                var xel = Root.AddElement("Map");

                xel.SetAttributeValue("Name", one.Key);
                xel.SetRelativeFileUrl("NavigateUri", one.Value, this.SourceUrl);
            }
        }
    }
}
