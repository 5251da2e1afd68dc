/*
 * Loads a RoboHelp 7 glossary into a GlossaryHelpPane. LoadGlossary takes each chunkinfo element
 * of Root, resolves its url against BaseFolder and loads that chunk as an XML file.
 * LoadGlossaryItems then adds each entry's name and value to the pane.
 */
using System.Text;
using BELRIDOR.FoundationLibrary;
using System.Xml.Linq;

namespace BELRIDOR.AppLibrary
{
    public class RoboHelp7GlossaryHelpSystemFile : HelpSystemFile
    {
        public void LoadGlossary(GlossaryHelpPane pane)
        {
            foreach (XElement cInfo in this.Root.XElements("chunkinfo"))
            {
                IUrl lurl = cInfo.GetUrl("url", this.BaseFolder);
                if (lurl == null)
                {
                    // Returns rather than skipping, so the first chunk without a url ends loading
                    // and later chunks are not read.
                    return;
                }
                XmlFile xf = new XmlFile();
                xf.Load(lurl);
                this.LoadGlossaryItems(xf.Root, pane, 0, "");
            }            
        }

        protected void LoadGlossaryItems(XElement elist, GlossaryHelpPane pane, int depth, string pre)
        {
            foreach (XElement el in elist.XElements("entry"))
            {
                // A missing name or value becomes an empty string, so the entry is still added.
                string name = el.GetString("name", "");
                string val = el.GetString("value", "");
                pane.AddGlossaryEntry(name, val);
            }
        }
    }
}
