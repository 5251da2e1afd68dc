/*
 * Extension methods on a flow-document Table that delete a column, walk its cells, and store,
 * resolve and apply a named table pattern. The pattern name is kept as an extended property on the
 * table. Resolving it walks up to the enclosing FlowDocument, takes that document's source
 * dictionary and looks up the name there. A table outside a document, or in one without a
 * dictionary, therefore resolves to no pattern.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Linq;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public static class ExtensionMethods_Table
	{
		public static void DeleteColumnAt(this Table self, int colindex)
		{
			// When no column's GetIndex equals colindex, nothing is removed and no error is
			// raised.
			TableColumn Column = self.Columns.FirstOrDefault(p => p.GetIndex() == colindex);
			if (Column != null) self.Columns.Remove(Column);
		}

		/// <summary>
		/// Yields cells lazily in document order: every cell of the first row of the first row
		/// group comes first, then the rest of that group, then the next group.
		/// </summary>
		public static IEnumerable<TableCell> EnumerateCells(this Table self)
		{
			foreach (TableRowGroup grp in self.RowGroups)
			{
				foreach (TableRow row in grp.Rows)
				{
					foreach (TableCell cell in row.Cells)
					{
						 yield return cell;
					}
				}
			}
		}

		public static IEnumerable<TableCell> EnumerateCellsInSelection(this Table self, TableSelection sel)
		{
			// The filter is lazy, so sel.Contains runs once per cell only as the caller
			// enumerates.
			return self.EnumerateCells().Where(cell => sel.Contains(cell));
		}

		public static TablePattern GetTablePattern(this Table self)
		{
			string name = self.GetExtendedStylableProperty(Custom.TablePatternProperty.Name);
			if (name == null) return null;

			FlowDocument fdoc = self.FindVisualAncestor<FlowDocument>();
			if (fdoc == null) return null;

			XamlResourceFile cdict = Custom.GetSourceDictionary(fdoc);
			if (cdict == null) return null;

			return cdict.TablePatternCollection.FindPattern(name);
		}

		/// <summary>
		/// Pattern objects store their name and are applied at once. A string only stores the name
		/// without applying anything. Null or any other type clears the stored name.
		/// </summary>
		public static void SetTablePattern(this Table self, object value)
		{
			DependencyProperty p = Custom.TablePatternProperty;
			if (value is UITablePattern)
			{
				self.SetExtendedProperty(p.Name, (value as UITablePattern).TablePattern.Name);
				(value as UITablePattern).TablePattern.ApplyPattern(self);
			}
			else if (value is TablePattern)
			{
				self.SetExtendedProperty(p.Name, (value as TablePattern).Name);
				(value as TablePattern).ApplyPattern(self);
			}
			else if (value is string)
			{
				self.SetExtendedProperty(p.Name, value as string);
			}
			else
			{
				self.SetExtendedProperty(p.Name, null);
			}
		}

		public static void ApplyTablePattern(this Table self, string name)
		{
			// This passes a string, so only the name is recorded. The lookup below then resolves
			// and applies the pattern; if the lookup fails, the table keeps the name but is left
			// unstyled.
			self.SetTablePattern(name);

			TablePattern pattern = self.GetTablePattern();
			if (pattern != null)
			{
				pattern.ApplyPattern(self);
			}
		}

		public static void ReapplyTablePattern(this Table self)
		{
			// Does nothing when the stored name no longer resolves in the document's dictionary.
			TablePattern pattern = self.GetTablePattern();
			if (pattern != null)
			{
				pattern.ApplyPattern(self);
			}
		}
	}
}
