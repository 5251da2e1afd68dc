namespace BELRIDOR.AppLibrary {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Xml.Linq;
	using BELRIDOR.FoundationLibrary;

	/// <summary>
	/// A named pattern of cell formats for a table, kept in the TablePatterns part of a resource file.
	/// Its groups are laid over the cells: the column groups over all rows, then the body row groups
	/// and body column groups over the body rows, the header groups over the first rows and the
	/// footer groups over the last rows. Row and column groups repeat (banding); the header and footer
	/// groups cover as many rows as their lengths add up to.
	/// </summary>
	public class TablePattern : XElementPropertyHolder {
		/// <summary>
		/// Stored as the "Name" attribute, with a change notification raised for bindings.
		/// </summary>
		public string Name {
			get { return base.Element.GetString ("Name"); }
			set {
				base.Element.SetAttribute ("Name", value);
				RaisePropertyChangedEvent ("Name");
			}
		}

		/// <summary>
		/// Each list mirrors the group elements of one "TablePattern.&lt;section&gt;" child. Add
		/// groups through AddGroup so the list and the XML stay in step.
		/// </summary>
		public List<TablePatternGroup> Rows { get; private set; }
		public List<TablePatternGroup> Columns { get; private set; }
		public List<TablePatternGroup> BodyColumns { get; private set; }
		public List<TablePatternGroup> Header { get; private set; }
		public List<TablePatternGroup> Footer { get; private set; }

		public TablePattern () : this (new XElement ("TablePattern"))
		{
		}

		public TablePattern (XElement el) : base (el)
		{
			// A missing section yields an empty list, never null.
			Rows = LoadGroups ("Rows");
			Columns = LoadGroups ("Columns");
			BodyColumns = LoadGroups ("BodyColumns");
			Header = LoadGroups ("Header");
			Footer = LoadGroups ("Footer");
		}

		List<TablePatternGroup> LoadGroups (string section)
		{
			var result = new List<TablePatternGroup> ();
			var el = Element.XElement ("TablePattern." + section);
			if (el != null) {
				foreach (XElement g in el.XElements ("TablePatternGroup")) {
					result.Add (new TablePatternGroup (g));
				}
			}
			return result;
		}

		void AddGroup (List<TablePatternGroup> list, string section, int length)
		{
			var group = new TablePatternGroup ();
			group.Length = length;
			// The group element also goes into the XML, so Clone and saving carry it.
			Element.AcquireXElement ("TablePattern." + section).Add (group.Element);
			list.Add (group);
		}

		public TablePattern Clone ()
		{
			// The element is deep-copied, so the clone builds new group objects and edits to it do
			// not reach this pattern.
			return new TablePattern (new XElement (Element));
		}

		/// <summary>
		/// Gives a new pattern its groups: two alternating body row groups, one column group,
		/// one body column group, a header of one row and a footer of no rows.
		/// </summary>
		public void GenerateDefaultStructure ()
		{
			// Any existing group, even one of length 0, leaves the pattern unchanged.
			if (Rows.Count + Columns.Count + BodyColumns.Count + Header.Count + Footer.Count > 0)
				return;
			AddGroup (Rows, "Rows", 1);
			AddGroup (Rows, "Rows", 1);
			AddGroup (Columns, "Columns", 1);
			AddGroup (BodyColumns, "BodyColumns", 1);
			AddGroup (Header, "Header", 1);
			// A footer group of length 0 covers no rows, but it exists so it can be lengthened
			// later.
			AddGroup (Footer, "Footer", 0);
		}

		/// <summary>
		/// Finds the group covering the index; banded groups repeat, the others end.
		/// </summary>
		static TablePatternGroup FindGroup (List<TablePatternGroup> groups, int index, bool banded, out bool last)
		{
			last = false;
			// Groups of length 0 or less cover nothing. Example: lengths 1 and 2 give a total of
			// 3. Banded index 4 becomes 1, which is the first row of the second group, so last is
			// false.
			int total = groups.Where (g => g.Length > 0).Sum (g => g.Length);
			if (total == 0 || index < 0)
				return null;
			// Unbanded indexes past the total find no group and return null.
			if (banded)
				index = index % total;
			foreach (TablePatternGroup g in groups) {
				if (g.Length <= 0)
					continue;
				if (index < g.Length) {
					last = index == g.Length - 1;
					return g;
				}
				index -= g.Length;
			}
			return null;
		}

		static void ApplyGroup (TableCell cell, TablePatternGroup group, bool innerRight, bool innerBottom)
		{
			if (group == null)
				return;
			// A dynamic resource value becomes a resource reference, so the cell follows later
			// changes of that resource. Other values are set as fixed local values.
			foreach (Setter setter in group.CellStyle.Setters.OfType<Setter> ()) {
				var dynamic = setter.Value as DynamicResourceExtension;
				if (dynamic != null)
					cell.SetResourceReference (setter.Property, dynamic.ResourceKey);
				else
					cell.SetValue (setter.Property, setter.Value);
			}
			double? inner = group.InnerBorderThickness;
			// The inner thickness replaces only the right and/or bottom edge and keeps the cell's
			// other edges.
			if (inner != null && (innerRight || innerBottom)) {
				Thickness t = cell.BorderThickness;
				if (innerRight)
					t.Right = inner.Value;
				if (innerBottom)
					t.Bottom = inner.Value;
				cell.BorderThickness = t;
			}
		}

		public void ApplyPattern (Table table)
		{
			var rows = table.RowGroups.SelectMany (g => g.Rows).ToList ();
			// Order matters because later groups overwrite earlier ones: columns, then body rows,
			// then body columns, then header or footer.
			var groups = Columns.Concat (Rows).Concat (BodyColumns).Concat (Header).Concat (Footer).ToList ();
			// Everything any group sets is cleared first, so reapplying a pattern leaves nothing
			// from the previous pass.
			var props = groups.SelectMany (g => g.CellStyle.Setters.OfType<Setter> ()).Select (s => s.Property).Distinct ().ToList ();
			bool inner = groups.Any (g => g.InnerBorderThickness != null);

			// The header takes the first rows and the footer takes from what remains. Example: 3
			// rows, header lengths 2 and footer lengths 2 give header 2, footer 1 and no body
			// rows.
			int headerCount = Math.Min (rows.Count, Header.Where (g => g.Length > 0).Sum (g => g.Length));
			int footerCount = Math.Min (rows.Count - headerCount, Footer.Where (g => g.Length > 0).Sum (g => g.Length));
			int bodyEnd = rows.Count - footerCount;
			bool last;

			for (int r = 0; r < rows.Count; r++) {
				int c = 0;
				var cells = rows [r].Cells;
				foreach (TableCell cell in cells) {
					// A reference compare that finds the row's last cell; no inner right border is
					// drawn on it.
					bool lastCell = cell == cells [cells.Count - 1];
					foreach (DependencyProperty p in props)
						cell.ClearValue (p);
					// Border thickness is cleared only when some group has an inner border,
					// because only then does ApplyGroup write it.
					if (inner)
						cell.ClearValue (TableCell.BorderThicknessProperty);

					var group = FindGroup (Columns, c, true, out last);
					ApplyGroup (cell, group, !last && !lastCell, r < rows.Count - 1);

					if (r < headerCount) {
						group = FindGroup (Header, r, false, out last);
						// Inner bottom borders fall only between rows of one header group, never
						// below the last header row.
						ApplyGroup (cell, group, !lastCell, !last && r < headerCount - 1);
					} else if (r >= bodyEnd) {
						group = FindGroup (Footer, r - bodyEnd, false, out last);
						ApplyGroup (cell, group, !lastCell, !last && r < rows.Count - 1);
					} else {
						group = FindGroup (Rows, r - headerCount, true, out last);
						ApplyGroup (cell, group, !lastCell, !last && r < bodyEnd - 1);
						group = FindGroup (BodyColumns, c, true, out last);
						ApplyGroup (cell, group, !last && !lastCell, r < bodyEnd - 1);
					}
					// Counts spanned columns, so a cell spanning two columns advances c by 2.
					c += cell.ColumnSpan;
				}
			}
		}

		public object GeneratePreview ()
		{
			return GeneratePreview (null);
		}

		/// <summary>
		/// A read-only text box showing a table made by the factory (a small table with a header
		/// when none is given) in this pattern.
		/// </summary>
		public object GeneratePreview (TextTableFactory factory)
		{
			if (factory == null) {
				factory = new TextTableFactory {
					RowCount = 4,
					ColumnCount = 3,
					EnableHeader = true,
					HeaderCellText = "Header",
					BodyCellText = "Cell",
					FooterCellText = "Footer"
				};
			}
			// The factory's own pattern is put back after generating, so a passed-in factory keeps
			// its setting.
			TablePattern old = factory.TablePattern;
			factory.TablePattern = this;
			Table table = factory.Generate ();
			factory.TablePattern = old;
			// Read-only and not hit-testable, so the preview cannot be edited or take clicks.
			return new RichTextBox (new FlowDocument (table)) {
				BorderThickness = new Thickness (0),
				MinWidth = 150,
				MaxHeight = 150,
				IsReadOnly = true,
				IsHitTestVisible = false
			};
		}
	}
}
