namespace BELRIDOR.AppLibrary {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;

	/// <summary>
	/// The element types a style of the resource editor can target (the types a style preview is made for).
	/// </summary>
	public class TargetTypeUIValueCollection : UIValueCollection {
		/// <param name="addAll">adds a null entry that stands for the styles of all types</param>
		/// <param name="addDefaultStyles">adds the Type type, that stands for the styles keyed by their target type</param>
		public TargetTypeUIValueCollection(bool addAsIs, bool addDefault, bool addAll, bool addDefaultStyles) : base(addAsIs, addDefault) {
			// The null entry stands for all types, so code reading the selection has to allow
			// null.
			if (addAll)
				this.Add(null, "(all types)");
			// typeof(Type) is a marker and not a target type: it stands for styles keyed by their
			// target type.
			if (addDefaultStyles)
				this.Add(typeof(Type), "(default styles)");
			this.Add(typeof(FlowDocument), "Document");
			this.Add(typeof(Paragraph), "Paragraph");
			this.Add(typeof(Section), "Section");
			this.Add(typeof(List), "List");
			this.Add(typeof(ListItem), "List Item");
			this.Add(typeof(Table), "Table");
			this.Add(typeof(TableRow), "Table Row");
			this.Add(typeof(TableCell), "Table Cell");
			this.Add(typeof(Span), "Span");
			this.Add(typeof(Hyperlink), "Hyperlink");
			this.Add(typeof(Border), "Border");
		}
	}
}
