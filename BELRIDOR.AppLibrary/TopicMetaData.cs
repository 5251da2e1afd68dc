/*
 * Typed accessors over attributes of a topic's meta XML element. When the element is null, the
 * getters return null for topic links and -1 for sequence index and length. The setters write to
 * the element directly and need it to be non-null.
 */
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class TopicMetaData : XElementPropertyHolder
	{
		public IUrl ComputedNextTopic
		{
			get
			{
				return Element != null ? Element.GetUrl("ralrarex:ComputedNext") : null;
			}
			set
			{
				Element.SetAttribute("ralrarex:ComputedNext", value);
			}
		}

		public IUrl NextTopic
		{
			get
			{
				// A computed next topic, when present, overrides the stored one; setting NextTopic
				// writes only the stored attribute.
				if (ComputedNextTopic != null) return ComputedNextTopic;
				return Element != null ? Element.GetUrl("ralrarex:Next") : null;
			}
			set
			{
				Element.SetAttribute("ralrarex:Next", value);
			}
		}
		public IUrl PreviousTopic
		{
			get
			{
				return Element != null ? Element.GetUrl("ralrarex:Previous") : null;
			}
			set
			{
				Element.SetAttribute("ralrarex:Previous", value);
			}
		}
		public int SequenceIndex
		{
			get
			{
				return Element != null ? Element.GetInt("ralrarex:SequenceIndex", -1) : -1;
			}
			set
			{
				Element.SetAttribute("ralrarex:SequenceIndex", value);
			}
		}
		public int SequenceLength
		{
			get
			{
				return Element != null ? Element.GetInt("ralrarex:SequenceLength", -1) : -1;
			}
			set
			{
				Element.SetAttribute("ralrarex:SequenceLength", value);
			}
		}

		public TopicMetaData(XamlFile file) : this(file.Root.XElement("ralrarex:Meta"))
		{
		}
		public TopicMetaData(XElement e) : base(e)
		{
		}
	}
}
