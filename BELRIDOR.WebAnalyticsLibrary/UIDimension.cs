using System.Text;
using System.Xml.Linq;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	/// <summary>
	/// A wrapper class for the XElements in the Metrics.xml tree
	/// </summary>
	public class UIDimension : FrameworkPropertyHolder
	{
		/// <summary>Ticked in the selection tables of the TELDEDOR user interface (their IsSelected column).</summary>
		public bool IsSelected { get { return _mIsSelected; } set { _mIsSelected = value; RaisePropertyChangedEvent("IsSelected"); } }
		/// <summary>
		/// The setter raises IsSelected even when the value does not change.
		/// </summary>
		bool _mIsSelected;

		/// <summary>
		/// The system name of this dimension
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// The friendly UI name of this dimension
		/// </summary>
		public string UIName { get; set; }
		/// <summary>
		/// The ID of the parent category
		/// </summary>
		public string CategoryID { get; set; }
		/// <summary>
		/// The friendly UI of the parent category
		/// </summary>
		public string Category { get; set; }
		/// <summary>
		/// The friendly UI description of this dimension
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Name is read from the element's GoogleName entry and UIName from its Name entry. The
		/// category fields come from the parent, so el must sit under a category element.
		/// </summary>
		public UIDimension(XElement el)
		{
			UIName = el.GetString("Name");
			Name = el.GetString("GoogleName");
			Description = el.GetString("Description");
			Category = el.Parent.GetString("Name");
			CategoryID = el.Parent.GetString("ID");
		}

		public override string ToString()
		{
			return UIName + " " + Name.Paren();
		}
	}
}
