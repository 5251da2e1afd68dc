/*
 * Binds a TablePattern to the UI. It provides a display caption and a preview produced by the
 * pattern from the current TableFactory.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public class UITablePattern : FrameworkPropertyHolder
	{
		public TablePattern TablePattern { get; set; }
		private TextTableFactory _mTableFactory { get; set; }

		#region constructors
		public UITablePattern(TablePattern style)
		{
			TablePattern = style;
		}
		#endregion
		#region calculated properties
		public string Caption
		{
			// When there is no pattern, the caption is "no pattern" passed through Paren.
			get { return TablePattern == null ? "no pattern".Paren() : TablePattern.Name; }
		}
		public object Preview
		{
			get { return TablePattern == null ? null : TablePattern.GeneratePreview(TableFactory); }
		}
		public TextTableFactory TableFactory
		{
			get { return _mTableFactory; }
			// Preview is computed from TableFactory, so a change is raised for Preview as well as
			// for TableFactory.
			set { _mTableFactory = value; RaisePropertyChangedEvent("TableFactory"); RaisePropertyChangedEvent("Preview"); }
		}
		#endregion
	}
}
