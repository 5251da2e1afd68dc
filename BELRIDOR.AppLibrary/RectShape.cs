/*
 * A content control drawn as a bordered box; its template is built in code and binds the Border's
 * background, brush, thickness, corner radius and padding to the control's own values. The
 * constructor sets a 10-pixel padding and centred content before asking for the template.
 * ShapeText turns a FlowDocument into lighter wrapping TextBlocks where it can, so the
 * ContentPresenter inside the border shows plain text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using BELRIDOR.FoundationLibrary;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Data;

namespace BELRIDOR.AppLibrary {
	public	class	RectShape	:	ShapeControl {
		/// <summary>
		/// 余白と配置のデフォルト値を指定し、テンプレートを作る。
		/// </summary>
		public	RectShape()  {
			Padding = new Thickness	(10,10,10,10);
			this.VerticalContentAlignment = VerticalAlignment.Center;
			this.HorizontalContentAlignment = HorizontalAlignment.Center;
			CreateTemplate();
		}

		/// <summary>
		/// The value is stored under Border's CornerRadius dependency property, so the template
		/// border bound by the name CornerRadius can pick it up.
		/// </summary>
		public	CornerRadius	CornerRadius{
			get	{return (CornerRadius) GetValue(Border.CornerRadiusProperty);}
			set	{SetValue(Border.CornerRadiusProperty, value);}
		}

		/// <summary>
		/// 図形に表示するテキスト。FlowDocumentはTextBlockなどに変換して表示する。
		/// </summary>
		public	object	ShapeText{
			get{
				return	Content;
			}set{
				// Values that are not FlowDocuments go straight to Content; documents are
				// simplified according to how many blocks they hold.
				FlowDocument fd = value as FlowDocument;
				if (fd != null) {
					// An empty document is shown as it is, without copying.
					if (fd.Blocks.Count == 0) {
						Content = value; return;
					}else if (fd.Blocks.Count == 1) {
						// One Paragraph becomes one wrapping TextBlock. Its inlines are cloned,
						// not moved, so the given document keeps them. A single block that is not
						// a paragraph falls through to the document clone below.
						Paragraph pm = fd.Blocks.FirstBlock as Paragraph;
						if (pm != null) {	// TextBlockに変換する
							TextBlock tbl = new TextBlock();
							tbl.TextWrapping = TextWrapping.Wrap;
							foreach (Inline il in pm.Inlines) {
								tbl.Inlines.Add(il.Clone<Inline>());
							}
							Content = tbl;	return;
		                    	}
					}else if (fd.Blocks.All((p)=>p is Paragraph)) {
						var	sp = new StackPanel();
						foreach (Paragraph pm in fd.Blocks.Cast<Paragraph>()) {
							TextBlock tbl = new TextBlock();
							sp.Children.Add(tbl);tbl.TextWrapping = TextWrapping.Wrap;
							tbl.TextAlignment = pm.TextAlignment;
							foreach (Inline il in pm.Inlines) {
								tbl.Inlines.Add(il.Clone<Inline>());
							}
						}
						Content = sp;	return;
					}
					// Any other mix, such as a list or table among the blocks, is shown as a clone
					// of the whole document.
					Content = fd.Clone<FlowDocument>();	return;
				}
				Content = value;
			}
		}
		
		/// <summary>
		/// 全体の枠組み構造要素と、そこに入る単体要素だ。
		/// </summary>
		protected override void CreateTemplate1()
		{
			// The template root is a Border whose visual properties are bound to the templated
			// RectShape through TemplatedParent bindings.
			FrameworkElementFactory	border = new FrameworkElementFactory(typeof(Border));
			Binding bnd1 = new Binding(Border.BackgroundProperty.Name);
			bnd1.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			border.SetBinding(Border.BackgroundProperty, bnd1);
			Binding bnd2 = new Binding(Border.BorderThicknessProperty.Name);
			bnd2.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			border.SetBinding(Border.BorderThicknessProperty, bnd2);
			Binding bnd3 = new Binding(Border.BorderBrushProperty.Name);
			bnd3.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			border.SetBinding(Border.BorderBrushProperty, bnd3);
			Binding bnd4 = new Binding(Border.CornerRadiusProperty.Name);
			bnd4.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			border.SetBinding(Border.CornerRadiusProperty, bnd4);
			Binding bnd5 = new Binding(Border.PaddingProperty.Name);
			bnd5.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			border.SetBinding(Border.PaddingProperty, bnd5);
			// The inner UserControl takes the control's content alignment, so the centred defaults
			// from the constructor position the ContentPresenter inside the padded border.
			FrameworkElementFactory xView = new FrameworkElementFactory(typeof(UserControl));
			border.AppendChild(xView);
			Binding bnd6 = new Binding(Control.VerticalContentAlignmentProperty.Name);
			bnd6.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			xView.SetBinding(Control.VerticalContentAlignmentProperty, bnd6);
			Binding bnd7 = new Binding(Control.HorizontalContentAlignmentProperty.Name);
			bnd7.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			xView.SetBinding(Control.HorizontalContentAlignmentProperty, bnd7);
			xView.Name = "PART_Inner";
			FrameworkElementFactory xContent = new FrameworkElementFactory(typeof(ContentPresenter));
			xView.AppendChild(xContent);
			xContent.Name = "PART_Content";
			// The presenter's Content is bound explicitly to the control's Content, which
			// ShapeText fills.
			Binding bnd = new Binding(ContentControl.ContentProperty.Name);
			bnd.RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent);
			xContent.SetBinding( ContentControl.ContentProperty, bnd);
			
			// Assigning Template here replaces any template a style would otherwise supply.
			ControlTemplate dummy = new ControlTemplate(typeof(RectShape));
			
			dummy.VisualTree = border;
			Template = dummy;
		}
	}
}
