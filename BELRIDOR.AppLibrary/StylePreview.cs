using System.Windows;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Shows a sample text in the style that is its value (a Style, or the name of one).
    /// </summary>
    public class StylePreview : ContentControl, IValueHolder
    {
        object _mValue;
        readonly TextBlock _mSample = new TextBlock { Text = "AaBbCcDd 123", Margin = new Thickness(4) };

        public StylePreview()
        {
            Content = _mSample;
        }

        public bool IsReadOnly { get; set; }

        public object SyncValue
        {
            get { return _mValue; }
            set
            {
                // The raw value is kept even when it resolves to no style, so SyncValue reads back
                // what was set.
                _mValue = value;
                var style = value as Style ?? (value is string ? TryFindResource(value) as Style : null);
                // A style targeting another type would throw when assigned, so the sample falls
                // back to its default look.
                _mSample.Style = style != null && style.TargetType.IsAssignableFrom(typeof(TextBlock)) ? style : null;
                ToolTip = value.GetStringValue(null);
            }
        }
    }
}
