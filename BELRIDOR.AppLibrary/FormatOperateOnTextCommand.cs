/*
 * Specializes FormatOperateOnCommand for text by passing OperateOn.Text to the base constructor
 * and setting the display text.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// FormatApplyToTextCommand
    /// </summary>

    public class FormatOperateOnTextCommand : FormatOperateOnCommand
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public FormatOperateOnTextCommand() : base(OperateOn.Text)
        {
            Text = "Operate on Text";
        }
    }
}
