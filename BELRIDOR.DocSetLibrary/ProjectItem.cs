/*
 * Wraps an XML element as a property holder tied to a DocSet and exposes that set's base folder,
 * which is null while no DocSet is assigned.
 */
using System.Xml.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
	public class ProjectItem : XElementPropertyHolder
	{
		#region DocSet
		private DocSet mDocSet;
		public DocSet DocSet
		{
			get { return mDocSet; }
			set { mDocSet = value; }
		}
		#endregion

		#region BaseFolder
		public IUrl BaseFolder
		{
			get
			{
				if (this.DocSet != null)
					return this.DocSet.BaseFolder;
				return null;
			}
		}
		#endregion

		#region public ProjectItem(DocSet ed, XElement el)

		public ProjectItem(DocSet ed, XElement el)
			: base(el)
		{
			this.DocSet = ed;
		}
		#endregion
	}
}
