/*
 * Display list of MatrixControlType choices with user-facing labels. The addAsIs and addDefault
 * flags go to the base collection unchanged.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using BELRIDOR.FoundationLibrary;
using System.Xml.Serialization;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Security.AccessControl;
using System.CodeDom;

namespace BELRIDOR.AppLibrary
{
	public class MatrixControlTypeUIValueCollection : UIValueCollection
	{
		public MatrixControlTypeUIValueCollection(bool addAsIs, bool addDefault) : base(addAsIs, addDefault)
		{
			// These three entries are added after the base constructor runs, in radio, checkbox,
			// text order.
			Add(MatrixControlType.RadioButton, "Select One (Radio)");
			Add(MatrixControlType.Checkbox, "Select Many (Check box)");
			Add(MatrixControlType.TextBox, "Text input (Spreadsheet)");
		}
	}
}
