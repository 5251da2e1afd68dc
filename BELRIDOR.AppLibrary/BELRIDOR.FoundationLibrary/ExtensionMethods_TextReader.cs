/*
 * Reads characters from a TextReader up to and including the first closing brace.
 * ControlListFactory uses it to pull a whole {token} out of template text.
 */
namespace BELRIDOR.FoundationLibrary
    {
    using System.IO;
    using System.Text;

    public static class ExtensionMethods_TextReader
        {
        public static string ReadCurlyBlock (this TextReader r)
            {
            var s = new StringBuilder();

            while (r.Peek() != -1)
                {
                int intChar = r.Read();
                if (intChar == -1)
                    return s.ToString();

                var c = (char)intChar;
                s.Append (c);

                // The brace is appended before the loop stops. If no brace is found, input ends
                // the loop and the rest of the text is returned.
                if (c == '}')
                    {
                    break;
                    }
                }

            return s.ToString();
            }
        }
    }
