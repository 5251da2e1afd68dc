/*
 * Tree view for the tree editor, with dragging from it and dropping onto it both enabled.
 */
namespace BELRIDOR.AppLibrary
{
    public class TreeEditorTreeView : CustomTreeView
    {
        public TreeEditorTreeView()
        {
            this.EnableDragSource = true;
            this.AllowDrop = true;
        }
    }
}
