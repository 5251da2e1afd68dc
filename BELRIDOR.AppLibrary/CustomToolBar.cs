/*
 * A WPF toolbar that, once loaded, hides its drag thumb and clears the background of a toggle
 * button found in its visual tree. It also adds a DisableItemLabels property whose changes trigger
 * a new measure and render pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
public class CustomToolBar : ToolBar
{
    public CustomToolBar()
    {
        InitializeComponent();
    }

    protected virtual void InitializeComponent()
    {
        Loaded += CustomToolBar_Loaded;
    }

    /// <summary>
    /// Runs on Loaded because the template's visual tree, with its thumb and toggle button, exists
    /// by then. Either lookup may find nothing, and that step is then skipped.
    /// </summary>
    void CustomToolBar_Loaded(object sender, RoutedEventArgs e)
    {
        // Hide the thumb
        Thumb hide = this.LookupVisualDecendent<Thumb>();
        if (hide != null) hide.Visibility = Visibility.Collapsed;
        // Remove highlight on first toggle button
        ToggleButton pb = this.LookupVisualDecendent<ToggleButton>();
        if (pb != null) pb.Background = null;
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }

    #region DisableItemLabels dependency property
    public bool DisableItemLabels
    {
        get { return (bool)GetValue(DisableItemLabelsProperty); }
        set { SetValue(DisableItemLabelsProperty, value); }
    }

    /// <summary>
    /// Defaults to false; the coerce callback returns values unchanged.
    /// </summary>
    public static readonly DependencyProperty DisableItemLabelsProperty =
        DependencyProperty.Register("DisableItemLabels", typeof(bool), typeof(CustomToolBar), new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender, null,
            new CoerceValueCallback(DisableItemLabelsReadCallBack)));

    private static void DisableItemLabelsChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
    {
    }

    private static object DisableItemLabelsReadCallBack(DependencyObject d, object value)
    {
        return value;
    }
    #endregion
}
}
