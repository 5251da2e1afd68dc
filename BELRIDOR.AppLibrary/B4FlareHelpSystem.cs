/*
 * Rebuilds Map each time the document is cached: the Term of each ConceptEntry that has one keys a
 * list of its ConceptLink URLs, titled and resolved against RootFolder and SourceUrl.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml.XPath;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class FlareConceptsHelpSystemFile : HelpSystemFile
	{
    public Dictionary<String, IUrlList> Map { get; private set; }

    protected override void Cache()
    {
      this.Map = new Dictionary<string, IUrlList>();

      foreach (var x in this.Root.XElements("ConceptEntry"))
      {
        var term = x.GetString("Term", null);
        if (!term.IsNull())
        {
          var l = new IUrlList();
          // Assigning by key means a repeated Term replaces the earlier entry's list.
          this.Map[term] = l;
          foreach (var y in x.XElements("ConceptLink"))
          {
            var title = y.GetString("Title", null);
            Url url = (Url)y.GetRootUrl("Link", this.RootFolder, this.SourceUrl);
            url.Title = title;
            l.Add(url);
          }
        }
      }
    }
	}

}
