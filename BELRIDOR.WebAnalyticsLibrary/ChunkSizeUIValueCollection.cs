/*
 * Offers chunk sizes from 1000 to 10000 in steps of 1000, each stored as an Int32 with its decimal
 * text as label.
 */
using System;
using BELRIDOR.AppLibrary;

namespace BELRIDOR.WebAnalyticsLibrary
{
	public class ChunkSizeUIValueCollection : UIValueCollection
	{
		public ChunkSizeUIValueCollection()
			: this(false, false)
		{
		}

		/// <summary>
		/// Both flags go unchanged to the base constructor, which runs first, so the ten choices
		/// are appended after anything the base adds.
		/// </summary>
		public ChunkSizeUIValueCollection(bool addAsIs, bool addDefault)
			: base(addAsIs, addDefault)
		{
			// Let's add our choices

            this.Add((Int32)1000, "1000");
            this.Add((Int32)2000, "2000");
            this.Add((Int32)3000, "3000");
            this.Add((Int32)4000, "4000");
            this.Add((Int32)5000, "5000");
            this.Add((Int32)6000, "6000");
            this.Add((Int32)7000, "7000");
            this.Add((Int32)8000, "8000");
            this.Add((Int32)9000, "9000");
            this.Add((Int32)10000, "10000");
		}
	}
}
