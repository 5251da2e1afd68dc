/*
 * A grid of ResourceEditorItem rows whose inner Table is made a drag source when the grid is
 * built.
 */
namespace BELRIDOR.AppLibrary
{
    public class ResourceEditorDataGridView : BELRIDOR.AppLibrary.ExtendedDataGridView<ResourceEditorItem>
    {
        public ResourceEditorDataGridView()
        {
            this.Table.EnableDragSource = true;
        }
    }
}
