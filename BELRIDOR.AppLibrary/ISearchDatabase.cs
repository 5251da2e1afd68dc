/*
 * Read side of a search index: lookup by stem or pattern yields SearchMatch items, and an int
 * topic id maps to a URL.
 */
using System.Collections.Generic;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
  public interface ISearchDatabase
  {
    IUrl DatabaseUrl { get; }
    SearchType SearchType { get; }
    int LastTopicId { get; }
    IEnumerable<SearchMatch> LookupStem(string stem);
    IEnumerable<SearchMatch> LookupPattern(PatternList  pattern);
    IUrl LookupTopic(int id);
  }
}
