/*
 * XML file base class that carries a DocSet reference for document-set file types such as the TOC
 * file.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
	public class DocSetBaseFile : XmlFile
	{
		#region DocSet
		private DocSet mDocSet;
		public DocSet DocSet
		{
			get { return mDocSet; }
			set { mDocSet = value; }
		}
		#endregion

		#region public DocSetBaseFile()

		public DocSetBaseFile()
		{
		}
		#endregion
	}
}
