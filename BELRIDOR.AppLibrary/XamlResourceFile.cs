/*
 * Keeps a XAML resource dictionary both as XML and, once loaded, as a live ResourceDictionary,
 * plus a table pattern collection stored under the meta root. LoadInternal parses the XML into the
 * dictionary. Add and Remove then edit the live objects, and SaveInternal writes the dictionary
 * back to XML, restoring the meta root and rebuilding the pattern collection. The Enumrate methods
 * scan either the XML elements or the live dictionary, and GeneratePreview renders sample styles
 * and a table pattern with the loaded resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// 完全な資源辞書Xamlの編集に対応するXamlFile。
	/// ResourceDictionaryといっても、Style, Templateなど任意の資源が定義できる。
	/// その派生クラスは、特定の資源だけを含むResourceDictionaryの編集に使う。
	/// </summary>
	public	class	XamlResourceFile	:	XamlFile
	{
		/// <summary>
		/// 指定された型のリソース項目を、ドキュメント順に網羅処理する。
		/// Styleはすべてのスタイルを列挙する。
		/// Brushは、同じアセンブリにあるBrushの派生型の項目を列挙する。
		/// </summary>
		/// <param name="type">StyleまたはBrushの型オブジェクト。</param>
		public	IEnumerable<XElement>	EnumrateXmlItems(Type type) {
			// Brush elements come out grouped by subclass, in the order the subclasses are
			// enumerated, and not interleaved in document order.
			if (type == typeof(Style)) {
				foreach (XElement el in Root.XElements("Style")) {
					yield return el; 
				}
			}
			else if (type == typeof(Brush)) {
				foreach (Type t in typeof(Brush).EnumerateSameAssemblySubclasses()) {
					foreach (XElement el in Root.XElements(t.Name)) {
						yield return el;
					}
				}
			}
			else{
				// Because this is an iterator, the exception appears only when enumeration starts,
				// not at the call.
				throw new NotSupportedException();
			}
		}
		/// <summary>
		/// スタイルを、ドキュメント順に網羅処理する。
		/// 型を指定しないと、すべてを列挙する。Typeを指定すると、キーがないものだけを列挙する。
		/// それ以外の型では、ターゲット型の名前で絞り込む。キー名で絞ることは残念ながらできない。
		/// </summary>
		/// <param name="type">null、Typeの型オブジェクト、またはターゲット型。</param>
		public	IEnumerable<XElement>	EnumrateXmlStyles(Type type) {
			foreach (XElement el in Root.XElements("Style")) {
				if (type == null) {
					yield return el;
				}
				else if (type == typeof(Type)) {
					// Passing typeof(Type) keeps only styles without x:Key, which are the implicit
					// ones keyed by their target type.
					string key = el.GetString("x:Key");
					if (key == null) {
						yield return el;
					}
				}
				else {
					string ty = el.GetString("TargetType");
					if (ty != null) {
						// Only the reduced TargetType text is compared with type.Name, not a full
						// type name. Elements without TargetType are skipped.
						string tsrc = ty.Unwrap(1).ToEndFromSpace();
						if (tsrc == type.Name) {
							yield return el;
						}
					}
				}
			}
		}
		/// <summary>
		/// 通常はクラス不変の名称だが、ルートノードを置き換えてもよい。
		/// </summary>
		public	override string	RootTag{get{
				return	"ResourceDictionary";
		}}

		/// <summary>
		/// A non-null value means the XML has been parsed; OnReloaded and AcquireInternal rely on
		/// this.
		/// </summary>
		public	ResourceDictionary	ResourceDictionary{get;set;}	// 同期化ずみの場合はnonnull
		
		public	TablePatternCollection	TablePatternCollection{get;private set;}
		
		/// <summary>
		/// 新規生成、名称は不正になる場合がある。
		/// </summary>
		public	XamlResourceFile() : this(null, null) {
		}

		public	XamlResourceFile(string root, string content) : base(root, content) {
		}

		public	XamlResourceFile(XDocument doc) : base(doc) {
		}

		public	static	object	ParseResource(XElement xaml) {
			// Builds a temporary file around the element, parses its root as a ResourceDictionary
			// and returns the first resource, or null when there is none.
			XamlResourceFile	xrf0 = new XamlResourceFile(null, xaml.ToString());
			ResourceDictionary	rd = (ResourceDictionary) XamlReader.Parse(xrf0.Root.ToString());
			return	rd.EnumerateResources<object>().FirstOrDefault();
		}

		protected override void OnReloaded()
		{
			// The file is reparsed only if it was loaded before. A failure is swallowed and leaves
			// the previous dictionary in place, because the assignment in LoadInternal never runs.
			if (ResourceDictionary != null) {
				TryLoadInternal();
			}
		}

		// ロード失敗の例外を返す、成功ならnull
		public	Exception	TryLoadInternal() {
			try {
				LoadInternal();
			}catch (Exception ex3) {
				return	ex3;
			}
			return	null;
		}
		// 未ロードならロードする、例外はスルー
		public	ResourceDictionary	AcquireInternal() {
			// Returns the cached dictionary; otherwise loads it and lets parse errors propagate.
			if (ResourceDictionary != null) {
				return	ResourceDictionary;
			}
			LoadInternal();
			return	ResourceDictionary;
		}
		// ロードする、例外スルー、XmlタグからRDロード
		public	void	LoadInternal() {
			// The BaseUri lets relative references in the XAML resolve against the file's
			// location.
			ParserContext ctx = new ParserContext();
			if (SourceUrl != null) {
				ctx.BaseUri = SourceUrl.ToSystemUri();
			}
			ResourceDictionary = (ResourceDictionary) XamlReader.Parse(Document.ToString(), ctx);
		} 
		// 保存する、例外はスルー、タグからRDへ
		public	void	SaveInternal(bool expandMerged) {
			// This needs a loaded dictionary. The serialized text replaces the whole document, so
			// the meta root is saved first and put back afterwards.
			string text = XamlWriter.Save(ResourceDictionary);
			StringReader textReader = new StringReader(text);
			XElement oldMetaRoot = MetaRoot;	// メタルートは別に保存しておく
			Document = XDocument.Load(textReader);
			ReplaceMeta(oldMetaRoot);
			// The pattern collection is rebuilt because the old one pointed into the replaced
			// document.
			XElement trout1 = MetaRoot.AcquireXElement("TablePatterns");
			TablePatternCollection = new TablePatternCollection(trout1);

			// The merged dictionaries element is emptied and refilled with each live merged
			// dictionary written out by XamlWriter.
			if (expandMerged) {
				// すべてと置き換える
				XElement mdd = Root.AcquireElement("ResourceDictionary.MergedDictionaries");
				mdd.RemoveNodes();
				foreach (ResourceDictionary rd in ResourceDictionary.MergedDictionaries) {
					string text3 = XamlWriter.Save(rd);
					XDocument xOuter = XDocument.Parse(text3);
					XElement xinner = XElement.Parse(xOuter.Root.ToString());
					mdd.Add(xinner);
				}
			}
		}

		protected override void Cache() {
			base.Cache ();
			// The pattern collection is rebuilt on the freshly cached meta root, as in
			// SaveInternal.
			XElement mrFix = MetaRoot.AcquireXElement("TablePatterns");
			TablePatternCollection = new TablePatternCollection(mrFix);
		}

		/// <summary>
		/// テーブルパターンをUI用にラップして列挙する。
		/// </summary>
		public	IEnumerable<UITablePattern>	EnumerateTablePatterns() {
			foreach (TablePattern x in TablePatternCollection.Patterns) {
				yield return	new UITablePattern(x);
			}
		}

		/// <summary>
		/// リソースエディタの項目を追加する。テーブルパターンはパターン集に、それ以外は資源辞書に入れる。
		/// </summary>
		public	void	Add(ResourceEditorItem item) {
			// Non-pattern items go into the live dictionary, so it must be loaded. A duplicate
			// ResourceName makes ResourceDictionary.Add throw.
			if (item.TablePattern != null) {
				TablePatternCollection.Patterns.Add(item.TablePattern);
			}
			else {
				ResourceDictionary.Add(item.ResourceName, item.Resource);
			}
		}

		/// <summary>
		/// リソースエディタの項目を取り除く。
		/// </summary>
		public	void	Remove(ResourceEditorItem item) {
			if (item.TablePattern != null) {
				TablePatternCollection.Remove(item.TablePattern);
			}
			else {
				ResourceDictionary.Remove(item.ResourceName);
			}
		}

		/// <summary>
		/// 見出し・本文のスタイルとテーブルパターンのプレビューを生成する。
		/// </summary>
		public object GeneratePreview() {
			// Loads the dictionary if needed and attaches it to an empty page document, so
			// TryFindResource finds the file's styles.
			ResourceDictionary rd5 = AcquireInternal();
			XamlPageFile f;
			f = new XamlPageFile();
			FlowDocument docB = f.SaveToFlowDocument();
			docB.Resources = rd5;
			string[] lstA = {
				"Heading1",
				"Heading2",
				"Heading3",
				"Normal",
			};
			foreach (string str in lstA) {
				// Only those named styles that exist and target Paragraph produce a sample
				// paragraph.
				Style style = (docB.TryFindResource(str) as Style);
				if (style != null && style.TargetType == typeof(Paragraph)) {
					Paragraph paragraph = new Paragraph(new Run(str));
					paragraph.Style = style;
					docB.Blocks.Add(paragraph);
				}
			}
			string[] lstB = {
				"ReportTablePattern",
			};
			foreach (string str2 in lstB) {
				TablePattern item = TablePatternCollection.FindPattern(str2);
				if (item != null) {
					// A block can belong to only one document, so each is detached from docA
					// before docB takes it. The ToArray snapshot keeps the loop going after the
					// first Clear empties docA.
					RichTextBox rtb = (RichTextBox)item.GeneratePreview();
					FlowDocument docA = rtb.Document;
					rtb.Document = new FlowDocument();
					foreach (Block block in docA.Blocks.ToArray()) {
						docA.Blocks.Clear();
						docB.Blocks.Add(block);
					}
				}
			}
			return new RichTextBox {
				VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
				IsReadOnly = true,
				Document = docB,
			};
		}

		/// <summary>
		/// 指定された型のローカルな資源を列挙する。
		/// </summary>
		public	IEnumerable<object>	EnumrateLocalResources(Type type) {
			// Requires a loaded dictionary; calling it earlier fails on the null property.
			return	ResourceDictionary.EnumerateLocalResources(type);
		}

		/// <summary>
		/// 指定された型のローカルなスタイルを読む。nullなら、すべての列挙となる。
		/// Typeを指定すると、キーが型オブジェクトのものを列挙する。
		/// </summary>
		public	IEnumerable<Style>	EnumrateLocalStyles(Type type) {
			foreach (Style style in EnumrateLocalResources(typeof(Style))) {
				if (type == null) {
					yield return style;
				}
				else if (type == typeof(Type)) {
					// With typeof(Type), a style is kept only when its dictionary key is itself a
					// Type object.
					object name = ResourceDictionary.LookupResourceName(style);
					if (name is Type) {
						yield return style;
					}
				}
				else if (style.TargetType.Is(type)) {
					yield return	style;
				}
			}
		}
	}
}
