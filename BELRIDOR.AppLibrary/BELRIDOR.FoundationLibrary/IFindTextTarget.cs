/*
 * Something a find bar can search: a single find or replace reports success, and replace-all
 * returns a count.
 */
namespace BELRIDOR.FoundationLibrary
{
  public interface IFindTextTarget
  {
    bool FindText(IFindTextSource options);

    bool ReplaceText(IFindTextSource options);

    int ReplaceAllText(IFindTextSource options);

    bool IsReadOnly { get; }

    bool IsSearchable { get; }
  }
}
