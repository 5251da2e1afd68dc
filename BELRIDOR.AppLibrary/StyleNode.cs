/*
 * UIStyle wraps a WPF Style and its resource key as a bindable row item, giving it a caption, a
 * base-style name and brush and border values looked up from the style. StyleListDataGridView
 * shows these rows in columns built from XAML text templates. It fills them either with the styles
 * defined in the primary resource dictionary or with those used in the primary flow document. The
 * list is narrowed by a given type, by the primary element's type, or by
 * CustomApplication.OperateOn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class UIStyle : DependencyObject
    {
        public Style Style { get; set; }
        public Object StyleName { get; set; }

        public String Caption
        {
            get { return (String)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(String), typeof(UIStyle));


        public String BasedOn
        {
            get { return (String)GetValue(BasedOnProperty); }
            set { SetValue(BasedOnProperty, value); }
        }
        public static readonly DependencyProperty BasedOnProperty = DependencyProperty.Register("BasedOn", typeof(String), typeof(UIStyle));

        public Brush Background
        {
            get
            {
                if(Style == null)
                    return null;
                // Looks up the TextElement background value through LookupProperty and gives null
                // for the placeholder row that has no style.
                return Style.LookupProperty<Brush>(TextElement.BackgroundProperty);
            }
        }

        /// <summary>
        /// Picks a readable text colour for the caption cell. White is used when the background's
        /// start colour has a lightness under 200, and black otherwise, including when there is no
        /// background. For example, a lightness of 150 gives white, and 220 gives black.
        /// </summary>
        public Brush UIForeground
        {
            get
            {
                Brush bg = this.Background;
                if(bg != null)
                {
                    var bgcolor = new BrushFactory(bg).StartColor;
                    if(bgcolor.ToHLS().Lightness < 200)
                        return Brushes.White;
                }

                return Brushes.Black;
            }
        }

        public Brush Foreground
        {
            get
            {
                if (Style == null)
                    return null;
                return Style.LookupProperty<Brush>(TextElement.ForegroundProperty);
            }
        }

        public Thickness BorderThickness
        {
            get
            {
                // Without a style this is a default Thickness, which is zero on every side.
                if (Style == null)
                    return new Thickness();
                return Style.LookupProperty<Thickness>(Block.BorderThicknessProperty);
            }
        }

        public Brush BorderBrush
        {
            get
            {
                if (Style == null)
                    return null;
                return Style.LookupProperty<Brush>(Block.BorderBrushProperty);
            }
        }

        public Object Preview
        {
            get
            {
                if (Style == null)
                    return null;

                return Style.GeneratePreview();
            }
        }

        /// <summary>
        /// The placeholder row sorts as an empty string, which comes before any non-empty caption.
        /// Every type-keyed default style shares the single key "!".
        /// </summary>
        public String SortCaption
        {
            get
            {
                if (Style == null) return "";
                if (StyleName is Type)
                    return "!";
                return Caption;
            }
        }

        /// <summary>
        /// A null style gives the "(no style)" caption and returns early, leaving BasedOn unset. A
        /// Type key gives "(default style)", and any other key gives its ToString. A null key with
        /// a real style leaves Caption unset. BasedOn holds the ToString of the parent Style
        /// object.
        /// </summary>
        public UIStyle(Object key, Style style)
        {
            this.Style = style;
            this.StyleName = key;

            if (style == null)
            {
                Caption = "(no style)";
                return;
            }

            if (key != null)
            {
                if (key is Type)
                {
                    this.Caption = "(default style)";
                }
                else
                {
                    Caption = key.ToString();

                }

            }


            if (style.BasedOn != null)
                this.BasedOn = style.BasedOn.ToString();

        }
    }

    public class StyleListDataGridView : ExtendedDataGridView<UIStyle>
    {
        /// <summary>
        /// These record the arguments of the last LoadTable call only; calling LoadDefined or
        /// LoadUsed directly leaves them unchanged.
        /// </summary>
        public StyleList? LoadedList;
        public OperateOn? LoadedOperateOn;

        public UIStyle SelectedUIStyle
        {
            get
            {
                if (SelectedItem == null)
                    return null;
                return SelectedValue as UIStyle;
            }
            set
            {
                SelectedItem = value;
            }
        }

        public Style SelectedStyle
        {
            get
            {
                if (SelectedUIStyle == null)
                    return null;

                return SelectedUIStyle.Style;
            }
            // Finds the first row whose Style is the same reference, and clears the selection when
            // none matches. Setting null selects the "(no style)" placeholder row when it is
            // present, because both Styles are null.
            set
            {
                foreach (UIStyle st in Items.Cast<UIStyle>())
                {
                    if (st.Style == value)
                    {
                        SelectedUIStyle = st;
                        return;
                    }

                }

                SelectedUIStyle = null;

            }
        }

        public DependencyObject PrimaryElement;
        public Type PrimaryType;


        public StyleListDataGridView()
            : base()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The Style column template binds its font and background properties to the row and takes
        /// its text colour from UIForeground. The Foreground column sets its background to the
        /// foreground brush, so the cell shows that colour as a swatch.
        /// </summary>
        protected void InitializeComponent()
        {

            DataGridViewColumn column;

            var cellTemplate = GenerateTextBlockTemplate("{Binding Caption}", "FontSize", "FontFamily", "FontWeight", "FontStyle", "Background");
            cellTemplate.SetAttributeValue("Foreground", "{Binding UIForeground}");

            column = Table.AddXmlDataTemplateColumn("Style", "Style", cellTemplate.ToString());
            column.Width = 140;

            column = Table.AddXmlDataTemplateColumn("Preview", "Preview", "<Label MinWidth='150' Content='{Binding Preview}' />");
            column.Width = 140;

            Table.AddColumn("BasedOn", "Based On");

            var fontSizeTemplate = GenerateTextBlockTemplate("{Binding FontSize}", "FontSize");
            Table.AddXmlDataTemplateColumn("FontSize", "Size", fontSizeTemplate.ToString());

            var fontFamilyTemplate = GenerateTextBlockTemplate("{Binding FontFamily}", "FontFamily");
            Table.AddXmlDataTemplateColumn("FontFamily", "Family", fontFamilyTemplate.ToString());

            var foregroundTemplate = GenerateTextBlockTemplate("{Binding Foreground}");
            foregroundTemplate.SetAttributeValue("Background", "{Binding Foreground}");
            Table.AddXmlDataTemplateColumn("Foreground", "Foreground", foregroundTemplate.ToString());

            var backgroundTemplate = GenerateTextBlockTemplate("{Binding Background}", "Background");
            Table.AddXmlDataTemplateColumn("Background", "Background", backgroundTemplate.ToString());


        }

        /// <summary>
        /// Builds a disabled, non-focusable TextBlock element as XML text for a column template.
        /// Each named property gets an attribute made from "Binding &lt;name&gt;" passed through
        /// Curly.
        /// </summary>
        private System.Xml.Linq.XElement GenerateTextBlockTemplate(String text, params String[] props)
        {
            var x = new System.Xml.Linq.XElement("TextBlock");
            x.SetAttributeValue("Text", text);
            x.SetAttributeValue("HorizontalAlignment", "Stretch");
            x.SetAttributeValue("IsEnabled", "False");
            x.SetAttributeValue("Focusable", "False");
            foreach (String prop in props)
                x.SetAttributeValue(prop, "Binding {0}".Fmt(prop).Curly());

            return x;
        }

        /// <summary>
        /// Only the Used and Defined values trigger a load; any other value keeps the current rows.
        /// The table is then sorted on Caption, after whatever sort the loader applied.
        /// </summary>
        public void LoadTable(StyleList list)
        {
            LoadedOperateOn = CustomApplication.OperateOn;
            LoadedList = list;

            switch (list)
            {
                case StyleList.Used:
                    LoadUsed();
                    break;
                case StyleList.Defined:
                    LoadDefined();
                    break;
            }
            Table.SortOn("Caption");
        }



        public void LoadDefined(Type type)
        {
            PrimaryType = type;
            LoadDefined();
        }

        /// <summary>
        /// The dictionary is queried with PrimaryType first. Without one, it uses the primary
        /// element's type, but only when OperateOn is Element, and otherwise uses OperateOn itself.
        /// Without a primary dictionary the table is left with no items source.
        /// </summary>
        public void LoadDefined()
        {
            Table.ItemsSource = null;
            if (PropertiesPane.PrimaryResourceDictionary != null)
            {

                if (PrimaryType != null)
                {
                    Table.ItemsSource = GetSource(PropertiesPane.PrimaryResourceDictionary.EnumerateStyles(PrimaryType));

                }
                else
                {

                    if (PrimaryElement != null && CustomApplication.OperateOn == OperateOn.Element)
                    {
                        Table.ItemsSource = GetSource(PropertiesPane.PrimaryResourceDictionary.EnumerateStyles(PrimaryElement.GetType()));
                    }
                    else
                    {

                        Table.ItemsSource = GetSource(PropertiesPane.PrimaryResourceDictionary.EnumerateStyles(CustomApplication.OperateOn));

                    }
                }
            }
            Table.SortOn("SortCaption");
        }

        /// <summary>
        /// A lazy sequence whose first row is always the "(no style)" placeholder, followed by the
        /// given styles in order.
        /// </summary>
        protected IEnumerable<UIStyle> GetSource(IEnumerable<UIStyle> s)
        {
            yield return new UIStyle(null, null);

            foreach (UIStyle x in s)
                yield return x;
        }

        /// <summary>
        /// Unlike LoadDefined, this adds no placeholder row, ignores PrimaryType and uses the
        /// element's type whatever OperateOn is.
        /// </summary>
        public void LoadUsed()
        {
            Table.ItemsSource = null;

            if (PropertiesPane.PrimaryFlowDocument != null)
            {
                if (PrimaryElement != null)
                {
                    Table.ItemsSource = PropertiesPane.PrimaryFlowDocument.EnumerateUsedStyles(PrimaryElement.GetType());
                    return;
                }
                else
                    Table.ItemsSource = PropertiesPane.PrimaryFlowDocument.EnumerateUsedStyles(CustomApplication.OperateOn);

            }

        }


    }

}
