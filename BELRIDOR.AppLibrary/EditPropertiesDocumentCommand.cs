/*
 * Declares a command whose constructor sets nothing but its display text.
 */
namespace BELRIDOR.AppLibrary
{
    public class EditPropertiesDocumentCommand : Command
    {
        public EditPropertiesDocumentCommand()
        {
            Text = "Document Properties";
        }
    }
}
