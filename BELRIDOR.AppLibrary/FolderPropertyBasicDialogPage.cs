/*
 * A dialog page titled "Basic" that shows FolderPropertyBasicPageContent and works on the items in
 * its PropertyBag backend. The name control is editable only when a single item is selected. The
 * input and command overrides pass straight through to the base page.
 */
using System;
using System.Linq;
using System.Windows;

using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary/>
    /// <remarks/>
    public class FolderPropertyBasicDialogPage : DialogPage<FolderPropertyBasicPageContent>
    {
        /// <summary/>
        /// <remarks/>
        public override IUrl SelectedFolderUrl
        {
            get 
            {
                // Yields a folder only for exactly one backend item. It returns null when there is
                // no bag, when there is more than one item, or when the first item is null. A
                // single item must be a UIUrl, or Cast throws at First.
                if (PropertyBag == null) return null;
                if (PropertyBag.Backend.ContainsMoreThanOne()) return null;
                if (PropertyBag.Backend.FirstOrDefault() == null) return null;
                return PropertyBag.Backend.Cast<UIUrl>().First().Url;
            }
        }

        /// <summary/>
        /// <remarks/>
        public FolderPropertyBasicDialogPage()
        {
            Title = "Basic";
            EnableOperations = true;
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
        public override void LoadFromBackend()
        {
            // With two or more items selected, the name field is disabled, since one name cannot
            // apply to several folders.
            Content.sync_Name.IsEnabled = PropertyBag.Backend.ContainsMoreThanOne() == false;
        }

        /// <summary/>
        /// <remarks/>
        public override Boolean AcceptInput()
        {
            return base.AcceptInput();
        }

        /// <summary/>
        /// <remarks/>
        public override Boolean ValidateInput()
        {
            return base.ValidateInput();
        }

        /// <summary/>
        /// <remarks/>
        public override Boolean OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }
    }
}
