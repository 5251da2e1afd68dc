/*
 * A data grid that is both a drag source and a drop target from construction.
 */
namespace BELRIDOR.AppLibrary
{
    public class TreeEditorDataGridView : DataGridView
    {
        public TreeEditorDataGridView()
        {
            this.EnableDragSource = true;
            this.AllowDrop = true;
        }
    }
}
