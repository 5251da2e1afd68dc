/*
 * Extension helpers for flow-document blocks: swapping a block for another in place, flattening a
 * block's text, and filtering a paragraph's inlines by type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Documents;

namespace BELRIDOR.AppLibrary
	{
	public static class ExtensionMethods_Block
		{
		public static void ReplaceWith(this Block self, Block other)
			{
			// The new block is inserted before self is removed, so self's position is still
			// available as the insertion anchor.
			self.SiblingBlocks.InsertAfter(self, other);
			self.SiblingBlocks.Remove(self);
			}

		public static string GetText(this Block self)
			{
			var t = new StringBuilder();
			// Run text is appended; Paragraph and LineBreak each add a newline; other elements add
			// nothing of their own.
			foreach (var i in self.EnumerateVisualDecendents<TextElement>())
				{
				if (i is Run) t.Append((i as Run).Text);
				else if (i is Paragraph) t.AppendLine();
				else if (i is LineBreak) t.AppendLine();
				}
			return t.ToString();
			}
		public static IEnumerable<T> EnumerateInlines<T>(this Paragraph self) where T : Inline
			{
			return self.Inlines.OfType<T>();
			}
		}
	}
