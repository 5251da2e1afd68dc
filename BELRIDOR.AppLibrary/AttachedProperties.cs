/*
 * Hangs extra per-element state on WPF controls, windows, tables, lists, flow documents and other
 * dependency objects by registering dependency properties, each with a typed get and set helper
 * (most of them extension methods). Most helpers go straight to GetValue or SetValue, so the
 * values live in the WPF property system and keep its rules: registered defaults, type checks on
 * set, and access only from the element's own dispatcher thread. Each coerce callback hands the
 * value back unchanged, so a getter returns what was last set or the registered default. A few
 * helpers add logic: a load counter kept non-negative, a search up the window owner chain for a
 * running command, a per-window execution context created on first read, and a help id with a
 * fallback lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary {
  /// <summary>
  /// Static class so that the helpers can be extension methods; every registration runs in a static
  /// field initializer, and each name is unique for its owner type, which the WPF registry
  /// requires.
  /// </summary>
  public static class Custom {
    /// <summary>
    /// Holds any object, since the property type is object. It is registered on Control with a null
    /// default.
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty
      = DependencyProperty.Register("DefaultValue", typeof(object), typeof(Control),
                                    new FrameworkPropertyMetadata(null,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(DefaultValueChangedCallBack),
                                                                  new CoerceValueCallback(DefaultValueReadCallBack)));
    /// <summary>
    /// Returns null when nothing was set, because null is the registered default.
    /// </summary>
    public static object GetDefaultValue(this Control element) {
      return element.GetValue(DefaultValueProperty);
    }
    static void DefaultValueChangedCallBack(DependencyObject property,
                                            DependencyPropertyChangedEventArgs args) {
    }
    /// <summary>
    /// WPF calls a coerce callback on every set and on coercion requests; returning the incoming
    /// value unchanged makes the set value the effective value. Every other coerce callback here
    /// does the same.
    /// </summary>
    static object DefaultValueReadCallBack(DependencyObject d, object value) {
      return value;
    }
    /// <summary>
    /// Stores a local value on the control, which takes precedence over the registered default when
    /// read back.
    /// </summary>
    public static void SetDefaultValue(this Control element, object value) {
      element.SetValue(DefaultValueProperty, value);
    }

    /// <summary>
    /// Boolean flag for a Window that defaults to false when never set.
    /// </summary>
    public static readonly DependencyProperty IsModalProperty
      = DependencyProperty.Register("IsModal", typeof(bool), typeof(Window),
                                     new FrameworkPropertyMetadata(false,
                                                                   FrameworkPropertyMetadataOptions.None,
                                                                   new PropertyChangedCallback(IsModalChangedCallBack),
                                                                   new CoerceValueCallback(IsModalReadCallBack)));
    /// <summary>
    /// The unboxing cast always succeeds because the property only accepts bool and its default is
    /// false, so no null is ever stored.
    /// </summary>
    public static bool GetIsModal(this Window element) {
      return (bool)element.GetValue(IsModalProperty);
    }
    public static void SetIsModal(this Window element, bool value) {
      element.SetValue(IsModalProperty, value);
    }
    static void IsModalChangedCallBack(DependencyObject property,
                                       DependencyPropertyChangedEventArgs args) {
    }
    static object IsModalReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Attached property holding a TablePattern on a Table, with a null default.
    /// </summary>
    public static readonly DependencyProperty TablePatternProperty
      = DependencyProperty.RegisterAttached("TablePattern", typeof(TablePattern), typeof(Table),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.None,
                                                                          new PropertyChangedCallback(TablePatternChangedCallBack),
                                                                          new CoerceValueCallback(TablePatternReadCallBack)));
    /// <summary>
    /// Despite its name, this reads TablePatternProperty. It shares its name with the FlowDocument
    /// overload further down, and C# picks between them by the receiver's type.
    /// </summary>
    public static TablePattern GetSourceDictionary(this Table element) {
      return (TablePattern)element.GetValue(TablePatternProperty);
    }
    /// <summary>
    /// Writes TablePatternProperty, pairing with the getter above. The FlowDocument setter of the
    /// same name writes a different property.
    /// </summary>
    public static void SetSourceDictionary(this Table element, TablePattern value) {
      element.SetValue(TablePatternProperty, value);
    }
    static void TablePatternChangedCallBack(DependencyObject property,
                                            DependencyPropertyChangedEventArgs args) {
    }
    static object TablePatternReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Integer nesting counter for loading on any UIElement. It starts at 0 and is only meant to
    /// change through BeginLoad and EndLoad.
    /// </summary>
    public static readonly DependencyProperty InLoadProperty
      = DependencyProperty.Register("InLoad", typeof(int), typeof(UIElement),
                                    new FrameworkPropertyMetadata(0,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(InLoadChangedCallBack),
                                                                  new CoerceValueCallback(InLoadReadCallBack)));
    /// <summary>
    /// Returns 0 on an element that never entered a load.
    /// </summary>
    public static int GetInLoad(this UIElement element) {
      return (int)element.GetValue(InLoadProperty);
    }
    static void InLoadChangedCallBack(DependencyObject property,
                                      DependencyPropertyChangedEventArgs args) {
    }
    static object InLoadReadCallBack(DependencyObject d, object value) {
      return value;
    }
    /// <summary>
    /// Throws ArgumentException for negative values before anything is stored, so a rejected set
    /// leaves the old count in place.
    /// </summary>
    public static void SetInLoad(this UIElement element, int value) {
      if (value < 0) {
        throw new ArgumentException();
      }
      element.SetValue(InLoadProperty, value);
    }
    /// <summary>
    /// Reads, adds one and writes back, so loads nest. For example, starting from 0, two BeginLoad
    /// calls give 2 and one EndLoad brings it to 1.
    /// </summary>
    public static void BeginLoad(this UIElement element) {
      int v = element.GetInLoad();
      v++;
      element.SetInLoad(v);
    }
    /// <summary>
    /// Goes through SetInLoad, so an EndLoad with no matching BeginLoad (0 minus 1 gives -1) throws
    /// and the count stays at 0. An EndLoad that is never reached leaves the count raised for good.
    /// </summary>
    public static void EndLoad(this UIElement element) {
      int v = element.GetInLoad();
      v--;
      element.SetInLoad(v);
    }

    /// <summary>
    /// Boolean flag registered on DependencyObject, with helpers that accept any dependency object;
    /// it defaults to false.
    /// </summary>
    public static readonly DependencyProperty IsDragSourceProperty
      = DependencyProperty.Register("IsDragSource", typeof(bool), typeof(DependencyObject),
                                    new FrameworkPropertyMetadata(false,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(IsDragSourceChangedCallBack),
                                                                  new CoerceValueCallback(IsDragSourceReadCallBack)));
    public static bool GetIsDragSource(this DependencyObject element) {
      return (bool)element.GetValue(IsDragSourceProperty);
    }
    static void IsDragSourceChangedCallBack(DependencyObject property,
                                            DependencyPropertyChangedEventArgs args) {
    }
    static object IsDragSourceReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetIsDragSource(this DependencyObject element, bool value) {
      element.SetValue(IsDragSourceProperty, value);
    }

    /// <summary>
    /// Attached string on UIElement with a null default; the getter returns null until something is
    /// set.
    /// </summary>
    public static readonly DependencyProperty UIMultipleValueTextProperty
      = DependencyProperty.RegisterAttached("UIMultipleValueText", typeof(string), typeof(UIElement),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.None,
                                                                          new PropertyChangedCallback(UIMultipleValueTextChangedCallBack),
                                                                          new CoerceValueCallback(UIMultipleValueTextReadCallBack)));
    public static string GetUIMultipleValueText(this UIElement element) {
      return (string)element.GetValue(UIMultipleValueTextProperty);
    }
    public static void SetUIMultipleValueText(this UIElement element, string value) {
      element.SetValue(UIMultipleValueTextProperty, value);
    }
    static void UIMultipleValueTextChangedCallBack(DependencyObject property,
                                                   DependencyPropertyChangedEventArgs args) {
    }
    static object UIMultipleValueTextReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// AffectsRender makes WPF invalidate a UIElement's rendering whenever this changes, so the
    /// element redraws with the new image. The helpers are plain static Get/Set methods taking
    /// DependencyObject, the shape XAML needs for attached-property syntax.
    /// </summary>
    public static readonly DependencyProperty IconSourceProperty
      = DependencyProperty.RegisterAttached("IconSource", typeof(ImageSource), typeof(DependencyObject),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                                                          new PropertyChangedCallback(IconSourceChangedCallBack),
                                                                          new CoerceValueCallback(IconSourceReadCallBack)));
    /// <summary>
    /// Returns null when no image was set.
    /// </summary>
    public static ImageSource GetIconSource(DependencyObject element) {
      return (ImageSource)element.GetValue(IconSourceProperty);
    }
    static void IconSourceChangedCallBack(DependencyObject property,
                                          DependencyPropertyChangedEventArgs args) {
    }
    static object IconSourceReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetIconSource(DependencyObject element, ImageSource value) {
      element.SetValue(IconSourceProperty, value);
    }

    /// <summary>
    /// Same options as IconSource but stored independently. Setting one of the image properties
    /// leaves the others unchanged, and none of them falls back to another here.
    /// </summary>
    public static readonly DependencyProperty ExpandedIconSourceProperty
      = DependencyProperty.RegisterAttached("ExpandedIconSource", typeof(ImageSource), typeof(DependencyObject),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                                                          new PropertyChangedCallback(ExpandedIconSourceChangedCallBack),
                                                                          new CoerceValueCallback(ExpandedIconSourceReadCallBack)));
    static void ExpandedIconSourceChangedCallBack(DependencyObject property,
                                                  DependencyPropertyChangedEventArgs args) {
    }
    static object ExpandedIconSourceReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static ImageSource GetExpandedIconSource(DependencyObject element) {
      return (ImageSource)element.GetValue(ExpandedIconSourceProperty);
    }
    public static void SetExpandedIconSource(DependencyObject element, ImageSource value) {
      element.SetValue(ExpandedIconSourceProperty, value);
    }

    /// <summary>
    /// A third image property with the same AffectsRender options and null default as the two
    /// above.
    /// </summary>
    public static readonly DependencyProperty AtomicIconSourceProperty
      = DependencyProperty.RegisterAttached("AtomicIconSource", typeof(ImageSource), typeof(DependencyObject),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                                                          new PropertyChangedCallback(AtomicIconSourceChangedCallBack),
                                                                          new CoerceValueCallback(AtomicIconSourceReadCallBack)));
    static void AtomicIconSourceChangedCallBack(DependencyObject property,
                                                DependencyPropertyChangedEventArgs args) {
    }
    static object AtomicIconSourceReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static ImageSource GetAtomicIconSource(DependencyObject element) {
      return (ImageSource)element.GetValue(AtomicIconSourceProperty);
    }
    public static void SetAtomicIconSource(DependencyObject element, ImageSource value) {
      element.SetValue(AtomicIconSourceProperty, value);
    }

    /// <summary>
    /// Attached string on UIElement; null means unset, which the getter relies on.
    /// </summary>
    public static readonly DependencyProperty ContextHelpIdProperty
      = DependencyProperty.RegisterAttached("ContextHelpId", typeof(string), typeof(UIElement),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.None,
                                                                          new PropertyChangedCallback(ContextHelpIdChangedCallBack),
                                                                          new CoerceValueCallback(ContextHelpIdReadCallBack)));
    /// <summary>
    /// A non-null stored value wins. Only when it is null does the getter look up the extended
    /// property under the same key. For example, after SetContextHelpId("x") the result is "x" and
    /// the extended lookup is skipped.
    /// </summary>
    public static string GetContextHelpId(this UIElement element) {
      string v = (string)element.GetValue(ContextHelpIdProperty);

      if (v != null) {
        return v;
      }
      return element.GetExtendedProperty("ContextHelpId");
    }
    /// <summary>
    /// Setting null makes the getter use the extended-property fallback again, because it treats
    /// null as unset.
    /// </summary>
    public static void SetContextHelpId(this UIElement element, string value) {
      element.SetValue(ContextHelpIdProperty, value);
    }
    static void ContextHelpIdChangedCallBack(DependencyObject property,
                                             DependencyPropertyChangedEventArgs args) {
    }
    static object ContextHelpIdReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Registered without metadata, so the default is taken from the property type (null for
    /// string). This is the only property here with no change or coerce callback.
    /// </summary>
    public static readonly DependencyProperty ToolTipIdProperty
      = DependencyProperty.RegisterAttached("ToolTipId", typeof(string), typeof(UIElement),
                                            null);
    public static string GetToolTipId(this UIElement element) {
      return (string)element.GetValue(ToolTipIdProperty);
    }
    public static void SetToolTipId(this UIElement element, string value) {
      element.SetValue(ToolTipIdProperty, value);
    }

    /// <summary>
    /// Double with a default of 6.0 and AffectsRender, so changing it on a UIElement makes that
    /// element redraw.
    /// </summary>
    public static readonly DependencyProperty CutGlowSizeProperty
      = DependencyProperty.RegisterAttached("CutGlowSize", typeof(double), typeof(UIElement),
                                            new FrameworkPropertyMetadata(6.0,
                                                                          FrameworkPropertyMetadataOptions.AffectsRender,
                                                                          new PropertyChangedCallback(CutGlowSizeChangedCallBack),
                                                                          new CoerceValueCallback(CutGlowSizeReadCallBack)));
    static void CutGlowSizeChangedCallBack(DependencyObject property,
                                           DependencyPropertyChangedEventArgs args) {
    }
    static object CutGlowSizeReadCallBack(DependencyObject d, object value) {
      return value;
    }
    /// <summary>
    /// Plain static method rather than an extension method; returns 6.0 when unset.
    /// </summary>
    public static double GetCutGlowSize(UIElement element) {
      return (double)element.GetValue(CutGlowSizeProperty);
    }
    /// <summary>
    /// The double parameter matters: SetValue rejects a boxed int for a double property, but here
    /// C# converts an int argument to double before the call.
    /// </summary>
    public static void SetCutGlowSize(UIElement element, double value) {
      element.SetValue(CutGlowSizeProperty, value);
    }

    /// <summary>
    /// Holds a UserMessenger per Window; the getter returns null until one is set.
    /// </summary>
    public static readonly DependencyProperty UMProperty
      = DependencyProperty.Register("UM", typeof(UserMessenger), typeof(Window),
                                    new FrameworkPropertyMetadata(null,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(UMChangedCallBack),
                                                                  new CoerceValueCallback(UMReadCallBack)));
    public static UserMessenger GetUM(this Window element) {
      return (UserMessenger)element.GetValue(UMProperty);
    }
    public static void SetUM(this Window element, UserMessenger value) {
      element.SetValue(UMProperty, value);
    }
    static void UMChangedCallBack(DependencyObject property,
                                  DependencyPropertyChangedEventArgs args) {
    }
    static object UMReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Another boolean flag registered on DependencyObject with a false default, like IsDragSource.
    /// </summary>
    public static readonly DependencyProperty IsRootProperty
      = DependencyProperty.Register("IsRoot", typeof(bool), typeof(DependencyObject),
                                    new FrameworkPropertyMetadata(false,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(IsRootChangedCallBack),
                                                                  new CoerceValueCallback(IsRootReadCallBack)));
    public static bool GetIsRoot(this DependencyObject element) {
      return (bool)element.GetValue(IsRootProperty);
    }
    static void IsRootChangedCallBack(DependencyObject property,
                                      DependencyPropertyChangedEventArgs args) {
    }
    static object IsRootReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetIsRoot(this DependencyObject element, bool value) {
      element.SetValue(IsRootProperty, value);
    }

    /// <summary>
    /// Boolean flag restricted by the helper signatures to Selector controls such as ListBox or
    /// ComboBox; it defaults to false.
    /// </summary>
    public static readonly DependencyProperty EnableAutoAddProperty
      = DependencyProperty.Register("EnableAutoAdd", typeof(bool), typeof(Selector),
                                    new FrameworkPropertyMetadata(false,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(EnableAutoAddChangedCallBack),
                                                                  new CoerceValueCallback(EnableAutoAddReadCallBack)));
    public static bool GetEnableAutoAdd(this Selector element) {
      return (bool)element.GetValue(EnableAutoAddProperty);
    }
    static void EnableAutoAddChangedCallBack(DependencyObject property,
                                             DependencyPropertyChangedEventArgs args) {
    }
    static object EnableAutoAddReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetEnableAutoAdd(this Selector element, bool value) {
      element.SetValue(EnableAutoAddProperty, value);
    }

    /// <summary>
    /// Holds the Command a Window is running, or null. FindExecutingCommand reads it across owner
    /// windows.
    /// </summary>
    public static readonly DependencyProperty ExecutingCommandProperty
      = DependencyProperty.Register("ExecutingCommand", typeof(Command), typeof(Window),
                                    new FrameworkPropertyMetadata(null,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(ExecutingCommandChangedCallBack),
                                                                  new CoerceValueCallback(ExecutingCommandReadCallBack)));
    public static Command GetExecutingCommand(this Window element) {
      return (Command)element.GetValue(ExecutingCommandProperty);
    }
    /// <summary>
    /// Starts at the given window and follows Owner links, returning the first non-null command
    /// found. For example, if dialog D is owned by W, D has none and W has C, the result is C; if D
    /// has its own command, D's wins. It returns null when no window in the chain has one, and also
    /// when element is null, because the loop body never runs.
    /// </summary>
    public static Command FindExecutingCommand(this Window element) {
      for (Window w = element; w != null; w = w.Owner) {
        Command c = w.GetExecutingCommand();

        if (c != null) {
          return c;
        }
      }
      return null;
    }
    static void ExecutingCommandChangedCallBack(DependencyObject property,
                                                DependencyPropertyChangedEventArgs args) {
    }
    static object ExecutingCommandReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetExecutingCommand(this Window element, Command value) {
      element.SetValue(ExecutingCommandProperty, value);
    }

    /// <summary>
    /// List here resolves to System.Windows.Documents.List, because System.Collections.Generic only
    /// contributes the generic List&lt;T&gt;. The flag defaults to false.
    /// </summary>
    public static readonly DependencyProperty ContinueFromPreviousProperty
      = DependencyProperty.RegisterAttached("ContinueFromPrevious", typeof(bool), typeof(List),
                                             new FrameworkPropertyMetadata(false,
                                                                           FrameworkPropertyMetadataOptions.None,
                                                                           new PropertyChangedCallback(ContinueFromPreviousChangedCallBack),
                                                                           new CoerceValueCallback(ContinueFromPreviousReadCallBack)));
    public static bool GetContinueFromPrevious(this List element) {
      return (bool)element.GetValue(ContinueFromPreviousProperty);
    }
    public static void SetContinueFromPrevious(this List element, bool value) {
      element.SetValue(ContinueFromPreviousProperty, value);
    }
    static void ContinueFromPreviousChangedCallBack(DependencyObject property,
                                                    DependencyPropertyChangedEventArgs args) {
    }
    static object ContinueFromPreviousReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Boolean flag on any DependencyObject, default false. It is stored separately from the other
    /// flags registered on DependencyObject (IsDragSource, IsRoot, IsDragTarget, IsCopied).
    /// </summary>
    public static readonly DependencyProperty IsCutProperty
      = DependencyProperty.Register("IsCut", typeof(bool), typeof(DependencyObject),
                                    new FrameworkPropertyMetadata(false,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(IsCutChangedCallBack),
                                                                  new CoerceValueCallback(IsCutReadCallBack)));
    public static bool GetIsCut(this DependencyObject element) {
      return (bool)element.GetValue(IsCutProperty);
    }
    static void IsCutChangedCallBack(DependencyObject property,
                                     DependencyPropertyChangedEventArgs args) {
    }
    static object IsCutReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetIsCut(this DependencyObject element, bool value) {
      element.SetValue(IsCutProperty, value);
    }

    /// <summary>
    /// Independent of IsDragSource, so an element can carry both flags at once.
    /// </summary>
    public static readonly DependencyProperty IsDragTargetProperty
      = DependencyProperty.Register("IsDragTarget", typeof(bool), typeof(DependencyObject),
                                    new FrameworkPropertyMetadata(false,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(IsDragTargetChangedCallBack),
                                                                  new CoerceValueCallback(IsDragTargetReadCallBack)));
    public static bool GetIsDragTarget(this DependencyObject element) {
      return (bool)element.GetValue(IsDragTargetProperty);
    }
    static void IsDragTargetChangedCallBack(DependencyObject property,
                                            DependencyPropertyChangedEventArgs args) {
    }
    static object IsDragTargetReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetIsDragTarget(this DependencyObject element, bool value) {
      element.SetValue(IsDragTargetProperty, value);
    }

    /// <summary>
    /// Attached string restricted by its helpers to FrameworkElement; null until set.
    /// </summary>
    public static readonly DependencyProperty PersistentValueNameProperty
      = DependencyProperty.RegisterAttached("PersistentValueName", typeof(string), typeof(FrameworkElement),
                                             new FrameworkPropertyMetadata(null,
                                                                           FrameworkPropertyMetadataOptions.None,
                                                                           new PropertyChangedCallback(PersistentValueNameChangedCallBack),
                                                                           new CoerceValueCallback(PersistentValueNameReadCallBack)));
    public static string GetPersistentValueName(this FrameworkElement element) {
      return (string)element.GetValue(PersistentValueNameProperty);
    }
    public static void SetPersistentValueName(this FrameworkElement element, string value) {
      element.SetValue(PersistentValueNameProperty, value);
    }
    static void PersistentValueNameChangedCallBack(DependencyObject property,
                                                   DependencyPropertyChangedEventArgs args) {
    }
    static object PersistentValueNameReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Another independent false-by-default flag on DependencyObject; setting it does not touch
    /// IsCut.
    /// </summary>
    public static readonly DependencyProperty IsCopiedProperty
      = DependencyProperty.Register("IsCopied", typeof(bool), typeof(DependencyObject),
                                    new FrameworkPropertyMetadata(false,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(IsCopiedChangedCallBack),
                                                                  new CoerceValueCallback(IsCopiedReadCallBack)));
    public static bool GetIsCopied(this DependencyObject element) {
      return (bool)element.GetValue(IsCopiedProperty);
    }
    static void IsCopiedChangedCallBack(DependencyObject property,
                                        DependencyPropertyChangedEventArgs args) {
    }
    static object IsCopiedReadCallBack(DependencyObject d, object value) {
      return value;
    }
    public static void SetIsCopied(this DependencyObject element, bool value) {
      element.SetValue(IsCopiedProperty, value);
    }

    /// <summary>
    /// Attached XamlResourceFile on a FlowDocument. Its helpers share the name
    /// GetSourceDictionary/SetSourceDictionary with the Table overloads but use their own property.
    /// </summary>
    public static readonly DependencyProperty SourceDictionaryProperty
      = DependencyProperty.RegisterAttached("SourceDictionary", typeof(XamlResourceFile), typeof(FlowDocument),
                                            new FrameworkPropertyMetadata(null,
                                                                          FrameworkPropertyMetadataOptions.None,
                                                                          new PropertyChangedCallback(SourceDictionaryChangedCallBack),
                                                                          new CoerceValueCallback(SourceDictionaryReadCallBack)));
    /// <summary>
    /// Returns null if no resource file was attached.
    /// </summary>
    public static XamlResourceFile GetSourceDictionary(this FlowDocument element) {
      return (XamlResourceFile)element.GetValue(SourceDictionaryProperty);
    }
    public static void SetSourceDictionary(this FlowDocument element, XamlResourceFile value) {
      element.SetValue(SourceDictionaryProperty, value);
    }
    static void SourceDictionaryChangedCallBack(DependencyObject property,
                                                DependencyPropertyChangedEventArgs args) {
    }
    static object SourceDictionaryReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Per-window ExecContext. GetExecContext creates it on demand instead of relying on a
    /// registered default.
    /// </summary>
    public static readonly DependencyProperty ExecContextProperty
      = DependencyProperty.Register("ExecContext", typeof(ExecContext), typeof(Window),
                                    new FrameworkPropertyMetadata(null,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  new PropertyChangedCallback(ExecContextChangedCallBack),
                                                                  new CoerceValueCallback(ExecContextReadCallBack)));
    /// <summary>
    /// A null window means the application's main window, so Application.Current and its MainWindow
    /// must both be non-null in that case or a NullReferenceException follows. If the window has no
    /// context yet, one is built for that window and stored, so later calls on the same window
    /// return the same instance.
    /// </summary>
    public static ExecContext GetExecContext(this Window element) {
      if (element == null) {
        element = Application.Current.MainWindow;
      }

      ExecContext ec = (ExecContext)element.GetValue(ExecContextProperty);

      if (ec == null) {
        // The new context is tied to the resolved window (the main window when null was passed).
        // Storing it right away keeps a second call from creating another one.
        ec = new ExecContext(element);
        element.SetExecContext(ec);
      }
      return ec;
    }
    /// <summary>
    /// Setting null makes the next GetExecContext create a fresh context.
    /// </summary>
    public static void SetExecContext(this Window element, ExecContext value) {
      element.SetValue(ExecContextProperty, value);
    }
    static void ExecContextChangedCallBack(DependencyObject property,
                                           DependencyPropertyChangedEventArgs args) {
    }
    static object ExecContextReadCallBack(DependencyObject d, object value) {
      return value;
    }

    /// <summary>
    /// Attached string on UIElement with a null default; the getter returns null until a name is
    /// set.
    /// </summary>
    public static readonly DependencyProperty UINameProperty
      = DependencyProperty.RegisterAttached("UIName", typeof(string), typeof(UIElement),
                                            new FrameworkPropertyMetadata((string)null,
                                                                          FrameworkPropertyMetadataOptions.None,
                                                                          new PropertyChangedCallback(UINameChangedCallBack),
                                                                          new CoerceValueCallback(UINameReadCallBack)));
    public static string GetUIName(this UIElement element) {
      return (string)element.GetValue(UINameProperty);
    }
    public static void SetUIName(this UIElement element, string value) {
      element.SetValue(UINameProperty, value);
    }
    static void UINameChangedCallBack(DependencyObject property,
                                      DependencyPropertyChangedEventArgs args) {
    }
    static object UINameReadCallBack(DependencyObject d, object value) {
      return value;
    }
  }
}
