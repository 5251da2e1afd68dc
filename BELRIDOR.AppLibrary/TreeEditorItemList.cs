/*
 * Observable collection of TreeEditorItem objects that raises change notifications bound item
 * controls can follow.
 */
using System.Collections.ObjectModel;

namespace BELRIDOR.AppLibrary
{
    public class TreeEditorItemList : ObservableCollection<TreeEditorItem>
    {
        public TreeEditorItemList() : base()
        {
        }
    }
}
