/*
 * Commands for fitting the view to two pages across and for the single-page preview mode.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class ViewFitToMaxPagesAcrossCommand : Command
    {
        public ViewFitToMaxPagesAcrossCommand()
        {
            this.Text = "Fit to 2 pages";
            this.ToolBarText = "Fits two pages";
            // Same icon-label setting as the single-page command below, which differs only by also
            // being checkable.
            this.IconLabelRelationship = IconLabelRelationship.Icon;
        }
    }

    public class ViewPreviewModeSinglePageCommand : Command
    {
        public ViewPreviewModeSinglePageCommand()
        {
            this.Text = "Single Page Mode";
            this.IconLabelRelationship = IconLabelRelationship.Icon;
            this.IsCheckable = true;
        }
    }
}
