/*
 * Shows and edits a file as plain text in a monospaced box, and reuses that box to show a
 * read-only notice for binary files that cannot be opened. TextEditor builds the box, fills it
 * from a URL or a tag, writes it back on save, counts edits into the owning editor's modified
 * status, and keeps the spell-check choice in settings. UnsupportedBinaryEditor derives from it,
 * drops the toolbar command and file reading, and fills the box with a message naming the program,
 * the extension and the path.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;
using CheckBox = System.Windows.Controls.CheckBox;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;

namespace BELRIDOR.AppLibrary {
  public class TextEditor: Editor {
    public CustomTextBox TextBox { get; set; }
    public TextEditor() {
      HeaderTitle = "Text Editor";
    }
    protected override void InitializeComponent1() {
      base.InitializeComponent1();
      EnableToolBar = true;
    }
    /// <summary>
    /// TextChanged is hooked before the InitializeTextBox hook runs, so any text a subclass sets in
    /// that hook already passes through the change handler.
    /// </summary>
    protected override UIElement CreateContentControl() {
      TextBox = new CustomTextBox();
      TextBox.Background = Brushes.White;
      TextBox.TextWrapping = TextWrapping.WrapWithOverflow;
      TextBox.BorderThickness = new Thickness(0);
      TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      TextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
      TextBox.FontFamily = new FontFamily("Courier New");
      TextBox.AcceptsReturn = true;
      TextBox.AcceptsTab = true;
      TextBox.SpellCheck.IsEnabled = false;
      TextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(TextBox_TextChanged);
      InitializeTextBox();
      return TextBox;
    }
    protected virtual void InitializeTextBox() {
    }
    protected override void InitializeToolBar(CustomToolBar menu) {
      new SpellingToggleEnabledCommand().AddTo(menu, this);
    }
    /// <summary>
    /// Changes made while the enclosing editor reports loading (WithinLoading above zero) are
    /// ignored; every other change raises ModifiedStatus by one.
    /// </summary>
    void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
      if (this.FindEditor().WithinLoading > 0) {
        return;
      }
      this.FindEditor().ModifiedStatus++;
    }
    public override object GetFirstResponder() {
      return TextBox;
    }
    /// <summary>
    /// The "open" scheme is checked first and takes its text from url.Tag. A NewFileTemplate tag
    /// leaves the box as it is, and anything else is read through FileSystem.Default.
    /// </summary>
    protected override void OpenFile1(IUrl url) {
      NewFileTemplate t = url.Tag as NewFileTemplate;

      if (url.Scheme == "open") {
        TextBox.Text = Value.GetStringValue(url.Tag);
      } else if (t != null) {
      } else {
        TextBox.Text = FileSystem.Default.ReadString(url);
      }
    }
    protected override void InitSaveDialog(CustomSaveFileDialog dlg, SaveMethod method) {
      dlg.AddAll();
    }
    protected override void SaveToFile(IUrl url, SaveMethod method) {
      FileSystem.Default.WriteUrl(TextBox.Text, url);
    }
    protected override void LoadSettings1() {
      base.LoadSettings1();
      // Defaults to false when no setting is stored, replacing the false set when the box was
      // built.
      TextBox.SpellCheck.IsEnabled = Settings.GetBool("SpellCheck", false);
    }
    protected override void SaveSettings1() {
      base.SaveSettings1();
      Settings.Set("SpellCheck", TextBox.SpellCheck.IsEnabled);
    }
    protected override void SelectPrimary1() {
      // TextBox exists only after CreateContentControl has run, hence the null check.
      if (TextBox != null) {
        TextBox.Focus();
      }
    }
  }

  public class UnsupportedBinaryEditor: TextEditor {
    public IUrl BadUrl { get; set; }

    /// <summary>
    /// Runs after TextEditor's constructor, so "Notifier" replaces the "Text Editor" header.
    /// </summary>
    public UnsupportedBinaryEditor(IUrl url) {
      BadUrl = url;
      this.Title = "Unsupported binary file " + url.Name;
      this.HeaderTitle = "Notifier";
    }
    protected override void InitializeComponent1() {
      base.InitializeComponent1();
    }
    /// <summary>
    /// Left empty, so the spell-check toggle is not added.
    /// </summary>
    protected override void InitializeToolBar(CustomToolBar menu) {
    }
    /// <summary>
    /// Reads BadUrl, so the constructor must already have assigned it when the content is built.
    /// </summary>
    protected override void InitializeTextBox() {
      TextBox.IsReadOnly = true;
      
      StringBuilder sb = new StringBuilder();

      sb.AppendLine("Oops, {0} cannot open files of type {1}:".Fmt(GlobalVariables.ProgramTitle, BadUrl.Extension));
      sb.AppendLine();
      sb.AppendLine("Path".Colon());
      sb.AppendLine(BadUrl.ToFileSystemPath());
      sb.AppendLine();
      TextBox.Text = sb.ToString();
    }
    /// <summary>
    /// Left empty, so no file content replaces the notice.
    /// </summary>
    protected override void OpenFile1(IUrl url) {
    }
  }
}
