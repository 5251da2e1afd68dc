/*
 * Reads options from the process arguments again on every call: it finds "-name" and takes the
 * argument after it as the value.
 */
using System;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The options of the program's command line, given as "-name value" (a flag "-name" alone is true).
	/// </summary>
	public static class CommandLine
	{
		private static string[] Arguments
		{
			get { return Environment.GetCommandLineArgs(); }
		}

		/// <summary>
		/// The search starts at 1 because the first argument is the program itself. Matching is
		/// exact and case-sensitive, and the first occurrence wins.
		/// </summary>
		private static int IndexOf(string name)
		{
			var arg = "-" + name;
			var args = Arguments;
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == arg)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// "-debug" as the last argument gives true and "-debug no" gives false; any other
		/// following argument, even another option, counts as true.
		/// </summary>
		public static bool GetBool(string name, bool defValue)
		{
			var args = Arguments;
			int i = IndexOf(name);
			if (i < 0)
				return defValue;
			if (i == args.Length - 1)
				return true;
			string a2 = args[i + 1].ToLower();
			if (a2 == "no" || a2 == "false" || a2 == "0")
				return false;
			return true;
		}

		/// <summary>
		/// Returns null when the option is missing or is the last argument.
		/// </summary>
		public static string GetString(string name)
		{
			var args = Arguments;
			int i = IndexOf(name);
			if (i < 0 || i == args.Length - 1)
				return null;
			return args[i + 1];
		}

		public static IUrl GetUrl(string name)
		{
			string s = GetString(name);
			if (s.IsNull())
				return null;
			return new Url(s);
		}
	}
}
