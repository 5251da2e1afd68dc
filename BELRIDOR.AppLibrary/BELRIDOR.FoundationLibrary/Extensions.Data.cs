using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using System.Data;
using System.Data.Linq;

namespace BELRIDOR.FoundationLibrary
{
	public static class ExtensionMethods_DataTable
	{
		/// <summary>
		/// Write out a DataTable as XML
		/// </summary>
		public static XDocument ToDocument(this DataTable self)
 		{
			XDocument retValue = new XDocument(self.ToElement());

			return retValue;
		}

		/// <summary>
		/// Write out a DataTable as XML
		/// </summary>
		public static XElement ToElement(this DataTable self)
		{
			// Layout: a DataTable element with a TableName attribute, a Columns list of DataColumn
			// elements (name as text, DataType as type name), then Rows of R elements holding one
			// C per cell. FromElement reads this same shape.
			XElement retValue = new XElement("DataTable");
			retValue.SetAttribute("TableName", self.TableName);

			XElement EColumns = new XElement("Columns");
			retValue.Add(EColumns);
			foreach (DataColumn c in self.Columns.OfType<DataColumn>())
			{
				XElement F = new XElement("DataColumn");
				EColumns.Add(F);
				F.Value = c.ColumnName;
				F.SetAttribute("DataType", c.DataType.ToString());
			}
			XElement ERows = new XElement("Rows");
			retValue.Add(ERows);
			foreach (DataRow r in self.Rows.OfType<DataRow>())
			{
				XElement E = new XElement("R");
				ERows.Add(E);

				foreach (object o in r.ItemArray)
				{
					XElement C = new XElement("C");
					E.Add(C);
					// Cells are written by position only, so FromElement relies on the C order
					// matching the Columns order.
					C.Value = Value.GetStringValue(o, "");
				}
			}

			return retValue;
		}

		public static void FromDocument(this DataTable self, XDocument doc)
		{
			XElement root = doc.Root;
			self.FromElement(root);
		}

		public static void FromElement(this DataTable self, XElement root)
		{
			// Columns are appended to any already present, so call this on an empty table or the
			// column ordinals will not line up with the C elements.
			self.TableName = root.GetString("TableName");

			// Columns
			XElement columns = root.Element("Columns");
			if (columns != null)
			{
				foreach (XElement e in columns.Elements("DataColumn"))
				{
					DataColumn c = new DataColumn();
					c.ColumnName = e.Value;
					// ToElement writes names that are not assembly-qualified, such as
					// "System.Int32". Type.GetType resolves these only from the calling assembly
					// or mscorlib, and returns null otherwise.
					c.DataType = Type.GetType(e.GetString("DataType"));
					self.Columns.Add(c);
				}
			}

			// Rows
			XElement rows = root.Element("Rows");
			if (rows != null)
			{
				foreach (XElement r in rows.Elements("R"))
				{
					// Adds a row of defaults and then fills it by position. A row with more C
					// elements than there are columns throws on the column lookup.
					DataRow row = self.Rows.Add();
					int columnNumber = 0;

					foreach (XElement c in r.Elements("C"))
					{
						Type type = self.Columns[columnNumber].DataType;
						row[columnNumber] = Value.GetValue(type, c.Value);
						++columnNumber;
					}
				}
			}
		}

		/// <summary>
		/// Write the DataTable as a CSV stream, giving names to the columns, using the ordinal to locate the array of values
		/// </summary>
		public static string ToCSV(this DataTable self)
		{
			return self.ToTabbedData(",");
		}

		/// <summary>
		/// Write the DataTable as a Text stream delimited by TABs, giving names to the columns, using the ordinal to locate the array of values.
		/// </summary>
		public static string ToTabbedData(this DataTable self)
		{
			return self.ToTabbedData("\t");
		}

		/// <summary>
		/// Write the DataTable as a Text stream delimited by <paramref name="delimiter"/>, giving names to the columns, using the ordinal to locate the array of values.
		/// </summary>
		public static string ToTabbedData(this DataTable self, string delimiter)
		{
			StringBuilder titlesForColumns = new StringBuilder();
			// Write out titles
			foreach (DataColumn column in self.Columns.OfType<DataColumn>())
			{
				if (titlesForColumns.Length > 0)
				{
					titlesForColumns.Append(delimiter);
				}

				titlesForColumns.Append(column.ColumnName);
			}
			// The title line is always written, so an empty table yields just the header.
			titlesForColumns.AppendLine();

			// Write out data
			foreach (DataRow row in self.Rows.OfType<DataRow>())
			{
				StringBuilder allRows = new StringBuilder();
				foreach (object value in row.ItemArray)
				{
					string s = Value.GetStringValue(value, "");
					if (allRows.Length > 0)
					{
						allRows.Append(delimiter);
					}
					// Put in quotes if the datum contains the delimiter or is a CSV and the datum contains a quote
					if (s.Contains(delimiter) || (delimiter == "," && s.Contains('"')))
					{
						allRows.Append('\"');
						allRows.Append(s.ToCSVEscapedString());
						allRows.Append('\"');
					}
					else
					{
						allRows.Append(s);
					}
				}
				titlesForColumns.AppendLine(allRows.ToString());
			}
			return titlesForColumns.ToString();
		}

		/// <summary>
		/// Return the string with all quotes changed into escaped quotes
		/// </summary>
		public static string ToCSVEscapedString(this string self)
		{
			// When there is nothing to escape, the same string instance is returned.
			if (!self.Contains('\"'))
			{
				return self;
			}
			StringBuilder retValue = new StringBuilder(self.Length);

			foreach (char c in self)
			{
				if (c == '\"')
				{
					// Appending the quote a second time doubles it, e.g. a"b becomes a""b.
					retValue.Append(c);
				}

				retValue.Append(c);
			}

			return retValue.ToString();
		}

		/// <summary>
		///  Write the DataTable as a CSV stream, giving names to the columns, using the ordinal to locate the array of values
		/// </summary>
		public static void WriteCSV(this DataTable self, System.IO.StreamWriter sw)
		{
			self.WriteTabbedData(sw, ",");
		}

		/// <summary>
		///  Write the DataTable as a Text stream delimited by <paramref name="del"/>, giving names to the columns, using the ordinal to locate the array of values.
		/// </summary>
		public static void WriteTabbedData(this DataTable self, System.IO.StreamWriter w, string del)
		{
			{
				StringBuilder allColumnNames = new StringBuilder();
				// Write out titles
				foreach (DataColumn column in self.Columns.OfType<DataColumn>())
				{
					if (allColumnNames.Length > 0)
					{
						allColumnNames.Append(del);
					}
					allColumnNames.Append(column.ColumnName);
				}
				w.WriteLine(allColumnNames.ToString());
			}

			// Write out data
			foreach (DataRow row in self.Rows.OfType<DataRow>())
			{
				StringBuilder allRows = new StringBuilder();
				foreach (object value in row.ItemArray)
				{
					string s = Value.GetStringValue(value, "");
					if (allRows.Length > 0)
					{
						allRows.Append(del);
					}
					// Put in quotes if the datum contains the delimiter or is a CSV and the datum contains a quote
					if (s.Contains(del) || (del == "," && s.Contains('"')))
					{
						allRows.Append('\"');
						// Quotes are doubled only for comma output; with other delimiters the
						// datum is wrapped in quotes as is.
						if (del == ",")
						{
							allRows.Append(s.ToCSVEscapedString());
						}
						else
						{
							allRows.Append(s);
						}
						allRows.Append('\"');
					}
					else
					{
						allRows.Append(s);
					}
				}
				w.WriteLine(allRows.ToString());
			}
			// Flushes but leaves the writer open; the caller owns it.
			w.Flush();
		}


		/// <summary>
		/// Adds a column with the given value to all rows of the table
		/// </summary>
		public static void AddColumnWithValue(this DataTable self, string name, object value)
		{
			// The column type is the value's runtime type, so a null value throws here. Every
			// existing row gets the same value.
			self.Columns.Add(name, value.GetType());
			foreach (DataRow r in self.Rows.OfType<DataRow>())
			{
				r[name] = value;
			}
		}
	}
}
