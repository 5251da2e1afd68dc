/*
 * Find settings that also apply themselves to text. Find starts at start, returns an int and hands
 * back a length through len.
 */
namespace BELRIDOR.FoundationLibrary
{
  public interface IFindTextSource
  {
    bool FindMatchCase { get; }

    string FindText { get; set; }

    string FindReplaceText { get; set; }

    FindOption FindOption { get; }

    FindMode FindMode { get; set; }

    bool Matches(string text);

    int Count(string text);

    int Find(string text, int start, out int len);

    string ReplaceAllText(string src);
  }
}
