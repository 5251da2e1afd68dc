/*
 * Keeps a list of accordion items and shows each one as a small icon button next to a dropdown
 * button, inside the DockPanel named "Content" in the control's template. Add and Clear change the
 * list and then rebuild the buttons. OnApplyTemplate rebuilds too, because items added before the
 * template exists only wait in the list. The dropdown button shows the same context menu as the
 * bar.
 */
using BELRIDOR.FoundationLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AT = System.Windows.Automation;
using System.Security.Permissions;


namespace BELRIDOR.AppLibrary
{
    public class AccordionOverflowBar : UserControl
    {
        public AccordionOverflowDropdownButton OverflowButton { get; set; }
        
        static AccordionOverflowBar()
        {
        }

        private List<AccordionItem> _mItems = new List<AccordionItem>();
        public AccordionOverflowBar()
        {
            this.OverflowButton = new AccordionOverflowDropdownButton();
            this.ContextMenu = new ContextMenu();
            // The bar and its dropdown button point at one ContextMenu instance, so entries added
            // to either show on both.
            this.OverflowButton.ContextMenu = this.ContextMenu;
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Reconfigure();
        }
        
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        public void Add(AccordionItem item)
        {
            this._mItems.Add(item);
            this.Reconfigure();
        }

        public void Clear()
        {
            this._mItems.Clear();
            this.Reconfigure();
        }

        public void Reconfigure()
        {
            // Before the template is applied this lookup finds nothing and the rebuild is skipped;
            // OnApplyTemplate repeats it later.
            DockPanel helper = this.GetTemplateChild("Content") as DockPanel;
            if (helper == null)
            {
                return;
            }
            // Every rebuild starts empty and creates new buttons, so calling Reconfigure
            // repeatedly does not duplicate children.
            helper.Children.Clear();

            // The dropdown button goes in first so it takes the right edge. Each item docked Right
            // after it lands further left, so list order runs from right to left.
            helper.Children.Add(this.OverflowButton);
            DockPanel.SetDock(this.OverflowButton, Dock.Right);
            foreach (AccordionItem item in this._mItems)
            {
                AccordionOverflowButton button = new AccordionOverflowButton(item);
                button.Content = ImageLoader.Default.Clone(item.Icon);
                helper.Children.Add(button);
                DockPanel.SetDock(button, Dock.Right);
            }
        }
    }
}
