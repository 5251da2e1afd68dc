/*
 * A wizard-type dialog page whose content is a PageSelector in wizard style, sharing the page's
 * PropertyBag. Named page sequences are kept in a dictionary, and CurrentWizardSequenceName picks
 * the active one. When the selector's page changes, the new page is told it became current.
 * Accepting and validating input are handed to the selected page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BELRIDOR.AppLibrary
{
    public class WizardDialogPage : DialogPageBase
    {

        public PageSelector PageContentSelector
        {
            get
            {
                // A hard cast, so PageContent must be a PageSelector or null.
                return (PageSelector)PageContent;
            }
        }

        private object m_CurrentWizardSequenceName;
        public object CurrentWizardSequenceName
        {
            get
            {
                return m_CurrentWizardSequenceName;
            }
            set
            {
                m_CurrentWizardSequenceName = value;
            }
        }
        public List<DialogPageBase> CurrentWizardSequence
        {
            get
            {
                if (CurrentWizardSequenceName == null) return null;
                // A name that was never passed to AddWizardSequence makes the dictionary indexer
                // throw KeyNotFoundException.
                return _mSequences[CurrentWizardSequenceName];
            }
        }

        Dictionary<object, List<DialogPageBase>> _mSequences = new Dictionary <object,List <DialogPageBase>> ();

        public WizardDialogPage()
        {
            this.DialogType = DialogType.Wizard;
            // CreatePageContent hands this same bag to the selector, so it must be assigned before
            // the selector is built.
            PropertyBag = new FoundationLibrary.PropertyBag();
            InitializeComponent();
        }

        protected override UIElement CreatePageContent()
        {
            PageSelector p = new PageSelector();
            p.SelectorStyle = PageSelectorStyle.Wizard;
            p.PropertyBag = PropertyBag;

            p.SelectedPageChanged += new EventHandler(ps_SelectedPageChanged);
            return p;
        }

        /// <summary>
        /// Lets the newly selected page react to becoming current; nothing happens when no page is
        /// selected.
        /// </summary>
        void ps_SelectedPageChanged(object sender, EventArgs e)
        {
            if ((sender as PageSelector).SelectedPage != null)
            { (sender as PageSelector).SelectedPage.OnBecameCurrentWizardPageCore(); }
        }


       protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
       }

        public void AddWizardSequence(object name, params DialogPageBase[] pages)
        {
            // Copies the pages into a new list, replacing any sequence already stored under the
            // same name.
            _mSequences[name] = new List<DialogPageBase>(pages);
        }

        public override bool AcceptInput() 
        {
            // With a page selected, that page's result alone decides, and the base check is not
            // run.
            if (PageContentSelector.SelectedPage != null)
            {
                return PageContentSelector.SelectedPage.AcceptInputCore();
            }
            return base.AcceptInput();
        }

        public override bool ValidateInput()
        {
            if (PageContentSelector.SelectedPage != null)
            {
                return PageContentSelector.SelectedPage.ValidateInputCore();
            }
            return base.ValidateInput();
        }

    }
}
