/*
 * Extends FlowDocumentReader so that it opens in scroll mode and answers the application's command
 * routing through ICommandResponder for printing, select-all, zoom, viewing mode and page
 * navigation. OnCommand checks the type of cc.Command and hands it to one handler. Each handler
 * has two passes: when cc.InUpdate is set, it only reports enabled, checked, visible or title
 * state; otherwise it carries out the action. Toolbar visibility is held in one flag that
 * Reconfigure applies to the template, and Reconfigure runs again whenever the template is
 * applied. Page navigation finds the reader's inner viewer by type name and calls its methods by
 * name.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reflection;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary/>
    /// <remarks/>
    public class CustomFlowDocumentComboViewer : FlowDocumentReader, ICommandResponder
    {
        #region Constructor.

        /// <summary/>
        /// <remarks/>
        static CustomFlowDocumentComboViewer()
        { }

        /// <summary/>
        /// <remarks/>
        public CustomFlowDocumentComboViewer()
        {
            // Scroll is the starting mode, so the page-navigation commands start out hidden,
            // because their update passes set IsVisible to false in this mode.
            ViewingMode = FlowDocumentReaderViewingMode.Scroll;
        }

        #endregion

        #region Control.

        /// <summary/>
        /// <remarks/>
        public override void OnApplyTemplate()
        {
            // The template's visual parts exist only after base.OnApplyTemplate has run, so
            // Reconfigure has to follow it to find the DockPanel and Grid it toggles.
            base.OnApplyTemplate();
            Reconfigure();
        }
        /// <summary>
        /// Defaults to false, so once the template is applied the toolbar grid is collapsed unless
        /// EnableSystemToolBar is set to true.
        /// </summary>
        private bool _mEnableSystemToolBar;

        /// <summary/>
        /// <remarks/>
        public bool EnableSystemToolBar
        {
            get { return _mEnableSystemToolBar; }
            set
            {
                // The flag is stored before Reconfigure reads it. If the template is not applied
                // yet, Reconfigure finds nothing, and OnApplyTemplate applies the stored value
                // later.
                _mEnableSystemToolBar = value;
                Reconfigure();
            }
        }

        /// <summary/>
        /// <remarks/>
        private void Reconfigure()
        {
            // Show or hide the surrounding system toolbar
            DockPanel dp = this.LookupVisualDecendent<DockPanel>();
            // Either lookup can come back null, for example before the template exists. In that
            // case nothing changes and no error is raised.
            if (dp != null)
            {
                Grid g = dp.LookupVisualDecendent<Grid>();
                if (g != null)
                {
                    // Collapsed, unlike Hidden, also takes the grid out of layout, so the reader's
                    // content can use its space.
                    if (EnableSystemToolBar) g.Visibility = Visibility.Visible;
                    else g.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary/>
        /// <remarks/>
        public FrameworkElement GetCurrentInternalViewer()
        {
            // The inner viewer types are looked up by simple name among all types in the assembly
            // that defines FlowDocumentReader.
            Assembly myAssembly = Assembly.GetAssembly(typeof(FlowDocumentReader));
            // Scroll maps to "ReaderScrollViewer" and TwoPage to "ReaderTwoPageViewer". Any other
            // mode, including Page, falls to the default and maps to "ReaderPageViewer".
            switch (ViewingMode)
            {
                case FlowDocumentReaderViewingMode.Scroll:
                    {
                        // FirstOrDefault yields null when no type has that name, and the "as" cast
                        // yields null when the found descendant is not a FrameworkElement.
                        Type requiredInnerType = myAssembly.GetTypes().FirstOrDefault(p => p.Name == "ReaderScrollViewer");
                        return this.LookupVisualDecendent(requiredInnerType) as FrameworkElement;
                    }

                case FlowDocumentReaderViewingMode.TwoPage:
                    {
                        Type requiredInnerType = myAssembly.GetTypes().FirstOrDefault(p => p.Name == "ReaderTwoPageViewer");
                        return this.LookupVisualDecendent(requiredInnerType) as FrameworkElement;
                    }

                default:
                    {
                        Type requiredInnerType = myAssembly.GetTypes().FirstOrDefault(p => p.Name == "ReaderPageViewer");
                        return this.LookupVisualDecendent(requiredInnerType) as FrameworkElement;
                    }
            }
        }
        #endregion

        #region Command processing.
        /// <summary/>
        /// <remarks/>
        public virtual object GetFirstResponder()
        {
            // The viewer itself is the object that receives routed commands.
            return this;
        }

        /// <summary/>
        /// <remarks/>
        public void SelectPrimary()
        {
            // Selecting this pane as primary means only giving the reader keyboard focus.
            Focus();
        }

        /// <summary/>
        /// <remarks/>
        public virtual Boolean OnCommand(CommandContext cc)
        {
            // FilePrintCommand
            if (cc.Command is FilePrintCommand) return OnFilePrintCommand(cc);

            // EditSelectAllCommand
            if (cc.Command is EditSelectAllCommand) return OnEditSelectAllCommand(cc);

            // ViewZoomDecreaseCommand
            if (cc.Command is ViewZoomDecreaseCommand) return OnViewZoomDecreaseCommand(cc);

            // ViewZoomIncreaseCommand
            if (cc.Command is ViewZoomIncreaseCommand) return OnViewZoomIncreaseCommand(cc);

            // ViewZoomResetCommand
            if (cc.Command is ViewZoomResetCommand) return OnViewZoomResetCommand(cc);

            // ViewPreviewModeScrollPageCommand
            if (cc.Command is ViewPreviewModeScrollPageCommand) return OnViewPreviewModeScrollPageCommand(cc);

            // ViewPreviewModeSinglePageCommand
            if (cc.Command is ViewPreviewModeSinglePageCommand) return OnViewPreviewModeSinglePageCommand(cc);

            // ViewPreviewModeTwoPageCommand
            if (cc.Command is ViewPreviewModeTwoPageCommand) return OnViewPreviewModeTwoPageCommand(cc);

            // ViewPageFirstCommand
            if (cc.Command is ViewPageFirstCommand) return OnViewPageFirstCommand(cc);

            // ViewPageLastCommand
            if (cc.Command is ViewPageLastCommand) return OnViewPageLastCommand(cc);

            // ViewPageNextCommand
            if (cc.Command is ViewPageNextCommand) return OnViewPageNextCommand(cc);

            // ViewPageCurrentCommand
            if (cc.Command is ViewPageCurrentCommand) return OnViewPageCurrentCommand(cc);

            // ViewPagePreviousCommand
            if (cc.Command is ViewPagePreviousCommand) return OnViewPagePreviousCommand(cc);
            // Returning false means none of the listed command types matched, so this viewer did
            // not handle the command.
            return false;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnFilePrintCommand(CommandContext cc)
        {
            // On the update pass the handler only sets state and reports the command as handled.
            // The action below runs only when the command is executed.
            if (cc.InUpdate)
            {
                // Printing and select-all are enabled only while a FlowDocument is loaded.
                cc.IsEnabled = Document != null;
                return true;
            }
            Print();
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnEditSelectAllCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = Document != null;
                return true;
            }
            // Selects from the start to the end of the document content, which covers the whole
            // document.
            Selection.Select(Document.ContentStart, Document.ContentEnd);
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewZoomDecreaseCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // CanDecreaseZoom and CanIncreaseZoom come from the base reader and turn false at
                // its zoom limits.
                cc.IsEnabled = CanDecreaseZoom;
                return true;
            }
            DecreaseZoom();
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewZoomIncreaseCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CanIncreaseZoom;
                return true;
            }
            IncreaseZoom();
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewZoomResetCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // 100 is the reset level. For example, at Zoom 125 reset is enabled, and at
                // exactly 100 it is disabled because there is nothing to reset.
                cc.IsEnabled = Zoom != 100d;
                return true;
            }
            Zoom = 100d;
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPreviewModeScrollPageCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // The three viewing-mode commands are always enabled. Each one is checked only
                // when it matches the current ViewingMode, so exactly one of them shows as
                // checked.
                cc.IsChecked = ViewingMode == FlowDocumentReaderViewingMode.Scroll;
                cc.IsEnabled = true;
                return true;
            }
            ViewingMode = FlowDocumentReaderViewingMode.Scroll;
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPreviewModeSinglePageCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsChecked = ViewingMode == FlowDocumentReaderViewingMode.Page;
                cc.IsEnabled = true;
                return true;
            }
            ViewingMode = FlowDocumentReaderViewingMode.Page;
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPreviewModeTwoPageCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsChecked = ViewingMode == FlowDocumentReaderViewingMode.TwoPage;
                cc.IsEnabled = true;
                return true;
            }
            ViewingMode = FlowDocumentReaderViewingMode.TwoPage;
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPageNextCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CanGoToNextPage;
                // Page commands are hidden in scroll mode but still report their enabled state.
                cc.IsVisible = ViewingMode != FlowDocumentReaderViewingMode.Scroll;
                return true;
            }
            // Next, previous, first and last are invoked by method name on the viewer that
            // GetCurrentInternalViewer picks for the current mode.
            GetCurrentInternalViewer().Call("NextPage");
            return true;
        }


        /// <summary/>
        /// <remarks/>
        protected bool OnViewPagePreviousCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CanGoToPreviousPage;
                cc.IsVisible = ViewingMode != FlowDocumentReaderViewingMode.Scroll;
                return true;
            }
            GetCurrentInternalViewer().Call("PreviousPage");
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPageFirstCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // First page shares its enabled test with previous page: it is enabled whenever
                // the reader is not already on the first page. Last page likewise uses
                // CanGoToNextPage.
                cc.IsEnabled = CanGoToPreviousPage;
                cc.IsVisible = ViewingMode != FlowDocumentReaderViewingMode.Scroll;
                return true;
            }
            GetCurrentInternalViewer().Call("FirstPage");
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPageLastCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = CanGoToNextPage;
                cc.IsVisible = ViewingMode != FlowDocumentReaderViewingMode.Scroll;
                return true;
            }
            GetCurrentInternalViewer().Call("LastPage");
            return true;
        }

        /// <summary/>
        /// <remarks/>
        protected bool OnViewPageCurrentCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Acts as a page counter display. The title fills {0} with PageNumber and {1} with
                // PageCount, so page 3 of 10 gives "Page 3 of 10". It is enabled only when the
                // document has at least one page.
                cc.IsEnabled = PageCount > 0;
                cc.NewTitle = "Page {0} of {1}".Fmt(PageNumber, PageCount);
                cc.IsVisible = ViewingMode != FlowDocumentReaderViewingMode.Scroll;
                return true;
            }
            // Executing the page counter does nothing; it is only shown.
            return true;
        }

        #endregion
    }
}
