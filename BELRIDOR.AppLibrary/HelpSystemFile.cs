/*
 * Adds settable folders and a HelpSystem to XmlFile; subclasses resolve links against RootFolder.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class HelpSystemFile : XmlFile
    {
        public IUrl ContentFolder { get; set; }
        public IUrl RootFolder { get; set; }
        public HelpSystem HelpSystem { get; set; }


    }

}
