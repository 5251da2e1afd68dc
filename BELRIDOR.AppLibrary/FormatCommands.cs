/*
 * Commands that switch formatting to act on table rows or on list elements, passing the target to
 * the base command.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FormatOperateOnTableRowsCommand : FormatOperateOnCommand
    {
        /// <summary>
        /// The OperateOn value goes to the base constructor; this class only adds the menu text.
        /// </summary>
        public FormatOperateOnTableRowsCommand()
            : base(OperateOn.TableRow)
        {
            this.Text = "Operate on Table Rows";
        }
    }

    public class FormatOperateOnListsCommand : FormatOperateOnCommand
    {
        public FormatOperateOnListsCommand()
            : base(OperateOn.List)
        {
            this.Text = "Operate on List Elements";
        }
    }
}
