/*
 * A DocumentViewer for fixed documents that handles link clicks itself and serves the
 * application's command routing. A mouse-up handler reads the clicked element's NavigateUri. A
 * relative link with a fragment jumps to the page whose LinkTargets holds that name; any other
 * link goes to the MDI editor's OpenOrSendFile. Reconfigure shows or hides the ContentControl
 * found by LookupVisualDecendent, treated as the system toolbar, whenever the template is applied
 * or EnableSystemToolBar changes. OnCommand sends each command class to a handler that, during an
 * update pass, only reports whether it is enabled, and otherwise performs the action.
 */
namespace BELRIDOR.AppLibrary
    {
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using BELRIDOR.FoundationLibrary;

    public class CustomFixedDocumentViewer : DocumentViewer, ICommandResponder
        {
        /// <summary>
        /// Backing field for EnableSystemToolBar. The setter also calls Reconfigure.
        /// </summary>
        bool _mEnableSystemToolBar;

        static CustomFixedDocumentViewer()
            {
            }

        public CustomFixedDocumentViewer()
            {
            // The final true makes this handler run even after another element has marked the
            // mouse-up event handled.
            this.AddHandler (MouseLeftButtonUpEvent, new RoutedEventHandler (MouseUpEventHandler), true);
            }


        private void MouseUpEventHandler (object sender, RoutedEventArgs e)
            {
            var origin = e.OriginalSource as FrameworkElement;
            // Clicks on elements with no NavigateUri return early and leave the event unhandled.
            var uri = FixedPage.GetNavigateUri (origin);
            if (uri == null)
                return;

            var url = new Url (uri);
            // Only relative links with a fragment are looked up inside the document. For example,
            // "#part2" searches for a LinkTarget named "part2".
            if (    !url.IsAbsoluteUri
                 &&     !url.FragmentWithoutHash.IsNull())
                {
                var lt = new LinkTarget();
                lt.Name = url.FragmentWithoutHash;

                // Pages are scanned in order and the first match wins. GoToPage counts from 1,
                // hence i+1.
                for (int i = 0; i < this.Document.DocumentPaginator.PageCount; ++i)
                    {
                    DocumentPage dp = this.Document.DocumentPaginator.GetPage (i);
                    var fp = dp.Visual as FixedPage;
                    var pc = fp.Parent as PageContent;
                    var ltc = pc.LinkTargets;
                    foreach (var lti in ltc.OfType <LinkTarget>())
                        {
                        if (lti.Name == url.FragmentWithoutHash)
                            {
                            GoToPage (i+1);
                            e.Handled = true;
                            return;
                            }
                        }
                    }
                }

            // A fragment with no matching target, or any absolute link, reaches this point. It is
            // marked handled and passed to the editor that FindMdiEditor returns.
            e.Handled = true;
            var em = this.FindMdiEditor();
            em.OpenOrSendFile (url);
            }

        /// <summary>
        /// Gets and sets whether the system toolbar is visible.
        /// </summary>
        public bool EnableSystemToolBar
            {
            get { return _mEnableSystemToolBar; }

            set
                {
                _mEnableSystemToolBar = value;
                Reconfigure();
                }
            }

        /// <summary>
        /// Template parts exist only after the template is applied. So a toolbar setting made
        /// earlier is held in the field and applied here.
        /// </summary>
        public override void OnApplyTemplate()
            {
            base.OnApplyTemplate();
            Reconfigure();
            }

        private void Reconfigure()
            {
            // If no ContentControl is found, nothing changes; the next template application tries
            // again.
            var p = this.LookupVisualDecendent<ContentControl>();
            if (p != null)
                {
                if (this.EnableSystemToolBar)
                    p.Visibility = Visibility.Visible;
                else
                    p.Visibility = Visibility.Collapsed;
                }
            }

        #region Command Response handlers
        /// <summary>
        /// Each handler returns true to claim its command. With InUpdate set it only fills in
        /// IsEnabled, otherwise it runs the action.
        /// </summary>
        protected bool OnFilePrintCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = !(this.Document == null);
                return true;
                }
            this.Print();
            return true;
            }

        protected bool OnViewFitToHeightCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = !(this.Document == null);
                return true;
                }
            this.FitToHeight();
            return true;
            }

        protected bool OnViewFitToWidthCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = !(this.Document == null);
                return true;
                }
            this.FitToWidth();
            return true;
            }

        protected bool OnViewFitToMaxPagesAcrossCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = !(this.Document == null);
                return true;
                }
            // Fixes the layout at two pages across before fitting.
            this.MaxPagesAcross = 2;
            this.FitToMaxPagesAcross();
            return true;
            }

        protected bool OnViewZoomDecreaseCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = CanDecreaseZoom;
                return true;
                }
            this.DecreaseZoom();
            return true;
            }

        protected bool OnViewZoomIncreaseCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = CanIncreaseZoom;
                return true;
                }
            this.IncreaseZoom();
            return true;
            }

        protected bool OnViewZoomResetCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                // Reset is greyed out while zoom is already at 100 percent.
                cc.IsEnabled = this.Zoom != 100;
                return true;
                }
            this.Zoom = 100;
            return true;
            }

        protected bool OnViewPageNextCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = this.CanGoToNextPage;
                // Only the four page-navigation handlers set IsVisible.
                cc.IsVisible = true;
                return true;
                }
            this.NextPage();
            return true;
            }

        protected bool OnViewPagePreviousCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = this.CanGoToPreviousPage;
                cc.IsVisible = true;
                return true;
                }
            this.PreviousPage();
            return true;
            }

        protected bool OnViewPageFirstCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                // First page reuses the previous-page test, so it is disabled on page one. Last
                // page likewise reuses the next-page test.
                cc.IsEnabled = this.CanGoToPreviousPage;
                cc.IsVisible = true;
                return true;
                }
            this.FirstPage();
            return true;
            }

        protected bool OnViewPageLastCommand(CommandContext cc)
            {
            if (cc.InUpdate)
                {
                cc.IsEnabled = this.CanGoToNextPage;
                cc.IsVisible = true;
                return true;
                }
            this.LastPage();
            return true;
            }

        #endregion

        #region ICommandResponder Members
        /// <summary>
        /// Returns itself, so commands routed here are answered by this viewer.
        /// </summary>
        public virtual object GetFirstResponder()
            {
            return this;
            }

        /// <summary>
        /// Matches by type with "is", so a subclass of a listed command is sent to the same
        /// handler. Returns false for any other command.
        /// </summary>
        public virtual bool OnCommand(CommandContext cc)
            {
            if (cc.Command is FilePrintCommand)
                return OnFilePrintCommand(cc);
            else if (cc.Command is ViewFitToHeightCommand)
                return OnViewFitToHeightCommand(cc);
            else if (cc.Command is ViewFitToWidthCommand)
                return OnViewFitToWidthCommand(cc);
            else if (cc.Command is ViewFitToMaxPagesAcrossCommand)
                return OnViewFitToMaxPagesAcrossCommand(cc);
            else if (cc.Command is ViewZoomDecreaseCommand)
                return OnViewZoomDecreaseCommand(cc);
            else if (cc.Command is ViewZoomIncreaseCommand)
                return OnViewZoomIncreaseCommand(cc);
            else if (cc.Command is ViewZoomResetCommand)
                return OnViewZoomResetCommand(cc);
            else if (cc.Command is ViewPageFirstCommand)
                return OnViewPageFirstCommand(cc);
            else if (cc.Command is ViewPageLastCommand)
                return OnViewPageLastCommand(cc);
            else if (cc.Command is ViewPageNextCommand)
                return OnViewPageNextCommand(cc);
            else if (cc.Command is ViewPagePreviousCommand)
                return OnViewPagePreviousCommand(cc);

            return false;
            }
        #endregion
        }
    }
