/*
 * Command subclass whose constructor only sets its Text to an import label.
 */
namespace BELRIDOR.AppLibrary {
    public class StylesImportCommand: Command {
        public StylesImportCommand() {
            this.Text = "Import...";
        }
    }
}
