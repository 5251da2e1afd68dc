/*
 * Tab item that hosts a DockPanel as its content and can remove or select itself within the
 * TabControl that holds it.
 */
namespace BELRIDOR.AppLibrary
{
   using System.Windows;
   using System.Windows.Automation.Peers;
   using System.Windows.Controls;
   using System.Windows.Interop;
   using System.Windows.Media;
   using System.Windows.Media.Animation;
   using System.Windows.Threading;

   public class MdiTabItem : CustomTabItem
   {
      public DockPanel DockPanel { get; internal set; }
      public PaneContainer Owner { get; internal set; }

      /// <summary>
      /// Parent is cast directly; it is null while the item has no parent, which Remove and Select
      /// check for.
      /// </summary>
      public System.Windows.Controls.TabControl TabControl { get { return (System.Windows.Controls.TabControl)Parent; } }

      public MdiTabItem()
         : base()
      {
         // Uses the style found under the CustomTabItem type key; if none is found, Style is set
         // to null.
         Style style = (Style)TryFindResource(typeof(CustomTabItem));
         Style = style;

         InitializeComponent();
      }

      protected virtual void InitializeComponent()
      {
         DockPanel = new DockPanel();

         Content = DockPanel;
      }

      public void Remove()
      {
         if (TabControl != null)
            TabControl.Items.Remove(this);
      }

      public void Select()
      {
         if (TabControl != null)
            TabControl.SelectedItem = this;
      }

      protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
      {
         base.OnRender(drawingContext);
      }
   }
}
