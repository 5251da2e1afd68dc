/*
 * Handles the two toggle commands this editor answers itself: switching between edit and preview
 * views, and turning condition highlighting on or off. During an update pass each handler only
 * reports its enabled and checked state; otherwise it flips its flag and calls Reconfigure.
 */
using BELRIDOR.FoundationLibrary;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Xml.Xsl;

namespace BELRIDOR.AppLibrary
{
    public partial class RichTextEditor : Editor
    {
        protected bool OnTextToggleSwitchViewCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                cc.IsEnabled = true;
                cc.IsChecked = (CurrentViewMode == ViewMode.Preview);
                return true;
            }

            // The counter goes up here as it does on every selection or text change, so the
            // properties pane treats the selection as changed; in Preview, SelectionForProperties
            // returns null.
            SelectionForPropertiesChangeCount++;
            if (CurrentViewMode == ViewMode.Preview)
                CurrentViewMode = ViewMode.Edit;
            else
                CurrentViewMode = ViewMode.Preview;
            Reconfigure();
            return true;
        }

        protected bool OnViewToggleShowConditionsCommand(CommandContext cc)
        {
            if (cc.InUpdate)
            {
                // Condition tints are only drawn in the text box, so this toggle is disabled while
                // previewing.
                cc.IsEnabled = (CurrentViewMode == ViewMode.Edit);
                cc.IsChecked = ShowConditions;
                return true;
            }

            ShowConditions = !ShowConditions;
            Reconfigure();
            return true;
        }
    }
}
