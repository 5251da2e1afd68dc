/*
 * Defines a command with two forms: a labeled combo box captioned for choosing output, or a button
 * carrying an argument and title.
 */
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  public class PaneOpenOutputPaneTabCommand : Command
  {
    public PaneOpenOutputPaneTabCommand()
    {
      ControlType = CommandControlType.LabeledComboBox;
      Text = "Show output from:";
    }
    public PaneOpenOutputPaneTabCommand(string arg, string title) : base(arg)
    {
      ControlType = CommandControlType.Button;
      Text = title;
    }
  }
}
