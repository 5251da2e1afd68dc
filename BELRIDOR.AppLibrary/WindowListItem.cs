namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// A row of the window lists (manage windows, close windows): the file path, the title and the pane.
    /// </summary>
    public class WindowListItem<TPath, TName, TPane>
    {
        /// <summary>
        /// Values are set only here; the private setters keep the row unchanged after construction.
        /// </summary>
        public WindowListItem(TPath path, TName name, TPane pane)
        {
            Path = path;
            Name = name;
            Pane = pane;
        }

        public TPath Path { get; private set; }

        public TName Name { get; private set; }

        public TPane Pane { get; private set; }
    }
}
