/*
 * Extension methods that format an exception chain into a readable report and search its inner
 * exceptions by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
    public static class ExtensionMethods_Exception
    {   
        public static string ToLongString(this Exception ex, string caption)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Oops, something bad happened:");
            sb.AppendLine();

            sb.AppendLine(caption);
            sb.AppendLine();

            sb.AppendLine("Exception: {0}".Fmt(ex.GetType().ToString()).Colon());
            sb.AppendLine(ex.Message);

            // Walks the inner chain, indenting one level further per step, with the first inner
            // exception at depth 0. Only the outermost stack trace is appended.
            Exception term = ex.InnerException;
            int depth = 0;

            while (term != null)
            {
                sb.AppendLine("Inner Exception: {0}".Fmt(term.GetType().ToString()).Indent(depth));
                sb.AppendLine("Inner Message: {0}".Fmt(term.Message).Indent(depth));

                term = term.InnerException;
                depth += 1;
            }

            sb.AppendLine();
            sb.AppendLine("Stack Trace".Colon());
            sb.Append(ex.StackTrace);

            return sb.ToString();
        }

        /// <summary>
        /// Returns the deepest matching inner exception, or null when none match.
        /// </summary>
        public static Exception FindInnerException<T>(this Exception ex) where T : Exception
        {
            return ex.EnumerateInnerExceptions<T>().LastOrDefault();
        }

        public static IEnumerable<Exception> EnumerateInnerExceptions<T>(this Exception ex) where T : Exception
        {
            // Init
            Exception loop = ex;

            // Check
            while (loop != null)
            {
                // Tests each InnerException rather than loop itself, so ex is never yielded even
                // when it is a T. Matches come out outermost first.
                if (loop.InnerException is T)
                {
                    yield return loop.InnerException;
                }

                // Next
                loop = loop.InnerException;
            }
        }
    }

}
