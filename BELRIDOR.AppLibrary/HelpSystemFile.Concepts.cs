/*
 * Reads a concepts database XML file into Map, a dictionary from each concept name to its list of
 * links. Cache builds a new Map each time it runs. Each link's NavigateUri is resolved against the
 * file's SourceUrl, and the link takes its title from the Title attribute.
 */
namespace BELRIDOR.AppLibrary
{
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;

	public class XamlHelpConceptsHelpSystemFile : HelpSystemFile {
        public override string RootTag { get { return "ConceptsDatabase"; } }
		public Dictionary<string, IUrlList> Map {get;private set;}

        protected override void Cache()
        {
            Map = new Dictionary<string, IUrlList>();

            foreach (var conceptEntryEl in Root.XElements("ConceptEntry"))
            {

                var name = conceptEntryEl.GetString("Name", null);
                // Entries without a Name are skipped.
                if (name.IsNull()) continue;

                var urls = new IUrlList();
                // A repeated name replaces the earlier list, so the last entry with that name
                // wins.
                Map[name] = urls;

                foreach (var conceptLinkEl in conceptEntryEl.XElements("ConceptLink"))
                {
                    var title = conceptLinkEl.GetString("Title", null);
                    var url = (Url)conceptLinkEl.GetResolvedUrl("NavigateUri", SourceUrl);
                    url.Title = title;

                    urls.Add(url);
                }
            }
        }
	}
}
