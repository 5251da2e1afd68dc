/*
 * A table-pattern dialog page that differs from TablePatternBasicDialogPage only by setting
 * CurrentViewType to ViewType.Columns after the base constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using BELRIDOR;

namespace BELRIDOR.AppLibrary
{
    public class TablePatternColumnsDialogPage : TablePatternBasicDialogPage
    {
        public TablePatternColumnsDialogPage()
            : base()
        {
            CurrentViewType = ViewType.Columns;
        }
    }
}
