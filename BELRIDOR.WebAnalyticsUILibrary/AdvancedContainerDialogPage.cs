/*
 * Sets up the "Advanced" dialog page for an analytics editor. The constructor takes the editor's
 * property bag and turns off the page selector, scroll viewer, operations and automatic updates of
 * dependent controls before initializing. InitializeComponent1 then gives the content pane that
 * same bag and has it add its pages from Caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AdvancedContainerDialogPage : DialogPageWithCaller<AdvancedContainerContentPane, AnalyticsEditor>
    {
        #region construction

        public AdvancedContainerDialogPage(AnalyticsEditor ed)
            : base(ed)
        {
            Title = "Advanced";
            // The page shares the editor's bag rather than holding its own, so the content pane
            // gets the editor's bag through it.
            PropertyBag = ed.PropertyBag;

            EnablePageSelector = false;
            EnableScrollViewer = false;
            EnableOperations = false;
            EnableAutoUpdateDependentControls = false;

            InitializeComponent();
        }
        #endregion

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            Content.PropertyBag = PropertyBag;
            // Caller, of type AnalyticsEditor, is handed to the content pane so the pane can build
            // its own pages.
            Content.AddPages(Caller);
        }

        protected override void InitialLoadFromBag()
        {
            base.InitialLoadFromBag();
        }

        public override Boolean ValidateInput()
        {
            return base.ValidateInput();
        }

        public override Boolean OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
