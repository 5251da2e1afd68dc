/*
 * Specializes the operate-on command for list item elements by passing OperateOn.ListItem to its
 * base.
 */
using gfd = BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    public class FormatOperateOnListItemsCommand : FormatOperateOnCommand
    {
        public FormatOperateOnListItemsCommand()
            : base(OperateOn.ListItem)
        {
            Text = "Operate on List Item Elements";
        }
    }
}
