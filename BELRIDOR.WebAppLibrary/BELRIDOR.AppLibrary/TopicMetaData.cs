/*
 * Reads and writes a topic's navigation links and sequence position as attributes on a metadata
 * XML element. When that element is absent, the getters return null or -1.
 */
using BELRIDOR.FoundationLibrary;

using System.Xml.Linq;

using BELRIDOR.Rtf;

namespace BELRIDOR.AppLibrary
{
    public class TopicMetaData : XElementPropertyHolder
    {

        /// <summary>
        /// Uses the Meta child of the file's root element as the element behind every property.
        /// </summary>
        public TopicMetaData(XamlFile file) : this (file.Root.XElement("ralrarex:Meta")) { }

        public TopicMetaData(XElement e)
            : base(e)
        {

        }

        /// --- CALCULATED/OVERRIDDEN TOPIC DATA

        public IUrl ComputedNextTopic
        {
            get
            {
                if (Element == null) return null;
                else return Element.GetUrl("ralrarex:ComputedNext");
            }


            set { Element.SetAttribute("ralrarex:ComputedNext", value); }
        }

        public IUrl NextTopic
        {
            get
            {
                // A computed next topic takes precedence, so setting NextTopic has no visible
                // effect while ComputedNext is set.
                if (ComputedNextTopic != null) return ComputedNextTopic;
                if (Element == null) return null;
                else return Element.GetUrl("ralrarex:Next");
            }
            set { Element.SetAttribute("ralrarex:Next", value); }
        }

        public IUrl PreviousTopic
        {
            get
            {
                if (Element == null) return null;
                else return Element.GetUrl("ralrarex:Previous");
            }
            set { Element.SetAttribute("ralrarex:Previous", value); }
        }

        public int SequenceIndex
        {
            get 
            {
                // -1 stands for no sequence position when there is no metadata element; -1 is also
                // what this passes to GetInt for the attribute.
                if (Element == null) return -1;
                else return Element.GetInt("ralrarex:SequenceIndex", -1);
            }
            set { Element.SetAttribute("ralrarex:SequenceIndex", value); }
        }

        public int SequenceLength
        {
            get
            {
                if (Element == null) return -1;
                else return Element.GetInt("ralrarex:SequenceLength", -1);
            }
            set { Element.SetAttribute("ralrarex:SequenceLength", value); }
        }

    }

}
