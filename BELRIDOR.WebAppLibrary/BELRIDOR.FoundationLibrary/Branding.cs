/*
 * Keeps one process-wide brand and manufacturer in static fields that callers assign and read,
 * with IsAnalytics derived from the current brand. The mapping helpers return their input
 * unchanged. MapExtensionList splits a semicolon list, passes each item through MapExtension and
 * joins the results. MapUrl builds a new URL only when the mapped extension differs, so it returns
 * src itself.
 */
namespace BELRIDOR.FoundationLibrary
{
	//--------------------------------------------------------------------------------
	#region Branding
	public abstract class Branding
	{
		//................................
		#region Brand and Company
		static Brand brand;
		static Manufacturer company;

		public static Brand Name
		{
			get { return brand; }
			set { brand = value; }
		}
		public static Manufacturer Company
		{
			get { return company; }
			set { company = value; }
		}

		/// <summary>
		/// True for any of the three analytics brands; any other brand gives false.
		/// </summary>
		public static bool IsAnalytics
		{
			get { return Name == Brand.Analytics || Name == Brand.Analytics4Edu || Name == Brand.Analytics4Enterprise; }
		}
		#endregion

		//................................
		#region MapExtension MapExtensionList
		public static string MapExtension(string ext)
		{
			return ext;
		}

		public static string MapExtensionList(string ext)
		{
			StringList x = new StringList(ext, StringParseMethod.SemiColon);
			StringList y = new StringList(StringParseMethod.SemiColon);
			foreach (string s in x)
			{
				y.Add(MapExtension(s));
			}
			return y.ToString();
		}
		#endregion

		//................................
		#region MapToBrandedString
		public static string MapToBrandedString(string text)
		{
			return text;
		}
		#endregion

		//................................
		#region MapUrl
		public static IUrl MapUrl(IUrl src)
		{
			string s = MapExtension(src.Extension);
			// Returning src when nothing changed avoids building a new URL through ToExtension.
			if (s == src.Extension)
			{
				return src;
			}
			return src.ToExtension(s);
		}
		#endregion
	}
	#endregion //Branding
	//--------------------------------------------------------------------------------

}
