/*
 * A Pane with its page selector enabled, whose accept and validate steps first run over the
 * selector's pages and then defer to the base pane.
 */
using System;

using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary/>
    /// <remarks/>
    public class TabbedDialogPane : Pane
    {
        /// <summary/>
        /// <remarks/>
        public TabbedDialogPane()
        {
            EnablePageSelector = true;
            InitializeComponent();
        }

        /// <summary/>
        /// <remarks/>
        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
        }

        /// <summary/>
        /// <remarks/>
        public override Boolean AcceptInput()
        {
            // Only pages with HasBeenVisual set are asked to accept. The first page that returns
            // false stops the loop, and the base is not called; for example, if page 2 of 3 fails,
            // page 3 and the base are skipped.
            foreach (DialogPageBase dp in PageSelector.Pages)
            {
                if (dp.HasBeenVisual)
                {
                    if (dp.AcceptInput() == false) return false;
                }
            }
            return base.AcceptInput();
        }

        /// <summary/>
        /// <remarks/>
        public override Boolean ValidateInput()
        {
            // Validation follows the same rule: pages never shown are skipped, and the first
            // failure ends the pass before base validation runs.
            foreach (DialogPageBase dp in PageSelector.Pages)
            {
                if (dp.HasBeenVisual)
                {
                    if (dp.ValidateInput() == false) return false;
                }
            }
            return base.ValidateInput();
        }
    }
}
