/*
 * Adds a TextBox helper that returns the whitespace-delimited word around the selection or caret.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BELRIDOR.AppLibrary
{
    public static class ExtensionMethods_TextBox
    {
        /// <summary>
        /// Scans left from just before the selection start to the nearest whitespace, then right
        /// from the selection end to the next whitespace, and returns the text between them.
        /// Example: for "ab cd" with the caret at 4, the left scan stops at index 2, and the result
        /// is "cd".
        /// </summary>
        public static string GetCurrentWord(this TextBox self)
        {
            int start = self.SelectionStart;
            int end = self.SelectionStart + self.SelectionLength;

            int sstart = 0;
            int send = self.Text.Length - 1;
            for (int k = Math.Min(start - 1, self.Text.Length - 1); k >= 0; k--)
            {
                if (Char.IsWhiteSpace(self.Text[k]))
                {
                    sstart = k + 1;
                    break;
                }
            }
            for (int k = end; k < self.Text.Length; k++)
            {
                if (Char.IsWhiteSpace(self.Text[k]))
                {
                    send = k - 1;
                    break;
                }
            }

            return self.Text.Substring(sstart, send - sstart + 1);
        }
    }
}
