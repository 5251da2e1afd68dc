/*
 * Sets up a grid for TeldedorAccountRewardEntry rows. The constructor adds four columns to the
 * inherited Table, gives each header its own left-aligned style, and then sets the note text. All
 * of this happens at construction, so the columns exist before any items are bound.
 */
using System;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;
using BELRIDOR.WebAnalyticsLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
    public class AccountRewardExtendedDataGridView : ExtendedDataGridView<TeldedorAccountRewardEntry>
    {
        public AccountRewardExtendedDataGridView()
        {
            // The amount column is titled "Days" and is the narrowest at 50. Date and type get 100
            // each and the note gets 250, which makes 500 in all.
            var c = Table.AddColumn("Amount", "Days", 50);
            // Each column gets a new Style targeting GridViewColumnHeader that overrides only the
            // horizontal content alignment. The four blocks differ only in the column they style.
            c.HeaderContainerStyle = new System.Windows.Style(typeof(System.Windows.Controls.GridViewColumnHeader));
            c.HeaderContainerStyle.SetProperty(
                System.Windows.Controls.Control.HorizontalContentAlignmentProperty,
                System.Windows.HorizontalAlignment.Left);

            var d = Table.AddColumn("RewardDate", "Date", 100);
            d.HeaderContainerStyle = new System.Windows.Style(typeof(System.Windows.Controls.GridViewColumnHeader));
            d.HeaderContainerStyle.SetProperty(
                System.Windows.Controls.Control.HorizontalContentAlignmentProperty,
                System.Windows.HorizontalAlignment.Left);

            var y = Table.AddColumn("RewardType", "Type", 100);
            y.HeaderContainerStyle = new System.Windows.Style(typeof(System.Windows.Controls.GridViewColumnHeader));
            y.HeaderContainerStyle.SetProperty(
                System.Windows.Controls.Control.HorizontalContentAlignmentProperty,
                System.Windows.HorizontalAlignment.Left);

            var z = Table.AddColumn("RewardNote", "Note", 250);
            z.HeaderContainerStyle = new System.Windows.Style(typeof(System.Windows.Controls.GridViewColumnHeader));
            z.HeaderContainerStyle.SetProperty(
                System.Windows.Controls.Control.HorizontalContentAlignmentProperty,
                System.Windows.HorizontalAlignment.Left);

            // TeldedorCash.TimeName replaces {0} in the message, and the result is then passed
            // through Paren.
            NoteText = "found no un-assigned {0} notes".Fmt(TeldedorCash.TimeName).Paren();
        }
    }
}
