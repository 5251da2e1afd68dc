namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Menu command for File.
    /// </summary>
    public class MenuFileCommand : MenuCommand
    {
        public MenuFileCommand()
        {
            // Only the caption is set here; this class adds no items of its own.
            Text = "File";
        }
    }
}
