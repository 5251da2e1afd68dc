using System;

namespace BELRIDOR.FoundationLibrary {
	/// <summary>
	/// A class for managing strings or other objects for localisation that may be of use to a message system in the future.
	/// </summary>
	public class StringManager {
		/// <summary>
		/// Only "en" is listed. Languages returns this same array, so writing into it changes the
		/// list for every caller.
		/// </summary>
		private static string[] _smLanguages = new string[] { "en" };
		public static string[] Languages {
			get {
				return _smLanguages;
			}
		}
		public StringManager() {
		}
		/// <summary>
		/// Returns its input unchanged, so GetSL and both Get overloads yield the default string as
		/// passed; the type, id and language arguments are ignored.
		/// </summary>
		public static string Unescape(string str) {
			return str;
		}
		/// <summary>
		/// Get the string for the default language.
		/// </summary>
		/// <param name="t">The type of the control by which the hierarchy of categories is construed</param>
		/// <param name="id">Command ID</param>
		/// <param name="str">Default English string</param>
		/// <returns></returns>
		public static string GetSL(Type t, int id, string str) {
			return Unescape(str);
		}
		/// <summary>
		/// Obtain the string text for the given phrase.
		/// </summary>
		/// <returns>The unescaped default string.</returns>
		public static string Get(Type t, int id, string str) {
			return Unescape(str);
		}
		/// <summary>
		/// Obtain the string text for the given phrase.
		/// </summary>
		/// <returns>The default string.</returns>
		public static string Get(string[] languages, Type t, int id, string str) {
			return str;
		}

		public string GetString(string[] languages, int id, string str) {
			return str;
		}
		/// <summary>
		/// Passes the static language list, so every instance shares the same languages.
		/// </summary>
		public string GetString(int id, string str) {
			return GetString(_smLanguages, id, str);
		}
	}
}
