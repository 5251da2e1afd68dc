/*
 * Tab item with a templated close button and icon: clicking the button raises the bubbling
 * CloseTab routed event, and an image source set at any time reaches the icon once the template
 * exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;

namespace BELRIDOR.AppLibrary
{
   public class CustomTabItem : System.Windows.Controls.TabItem
   {
      /// <summary>
      /// Looked up on every access; null until the template is applied.
      /// </summary>
      public Image Icon { get { return (Image)GetTemplateChild("PART_Icon"); } }

      private ImageSource _mImageSource = null;

      public ImageSource ImageSource
      {
         get => _mImageSource;
         // Stores the value first so OnApplyTemplate can copy it to the icon if the template is
         // not applied yet.
         set
         {
            _mImageSource = value;
            if (Icon != null)
               Icon.Source = this._mImageSource; 
         }
      }

      static CustomTabItem()
      {
         FrameworkPropertyMetadata meta = new FrameworkPropertyMetadata(typeof(CustomTabItem));
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTabItem), meta);

      }

      public event RoutedEventHandler CloseTab
      {
         add { this.AddHandler(CloseTabEvent, value); }
         remove { this.RemoveHandler(CloseTabEvent, value); }
      }

      public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent("CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CustomTabItem));

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         Button closeButton = GetTemplateChild("PART_CloseButton") as Button;
         if (closeButton != null)
         {
            closeButton.Click += new RoutedEventHandler(closeButton_Click);
         }

         // Copies an image source that was set before the template existed.
         if (Icon != null)
            Icon.Source = _mImageSource;
      }

      /// <summary>
      /// Raising the event does not remove the tab; a handler up the tree must do that.
      /// </summary>
      private void closeButton_Click(object sender, RoutedEventArgs e)
      {
         RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
      }
   }
}
