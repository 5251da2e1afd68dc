using System.IO;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
	public static class ExtensionMethods_TextReader
	{
		/// <summary>
		/// Reads up to and including the first right curly
		/// </summary>
		/// <param name="r">The acessed object on which this opereation is being performed.</param>
		
		public static string ReadCurlyBlock (this TextReader r)
		{
			StringBuilder block = new StringBuilder();

			// Returns text up to and including the first '}'. Without one, it returns the rest of
			// the input, which is empty at end of input.
			while (r.Peek() != -1) {

				int num = r.Read();
				if (num == -1)
					return block.ToString();
				var c = (char)num;

				block.Append(c);
				if (c == '}')
				{
					return block.ToString();
				}
			}

			return block.ToString();
		}
	}
}
