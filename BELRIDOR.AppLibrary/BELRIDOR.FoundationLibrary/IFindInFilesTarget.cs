/*
 * Starts and stops a multi-file search from find options, and exposes whether it is running and
 * its index object.
 */
namespace BELRIDOR.FoundationLibrary
{
  public interface IFindInFilesTarget
  {
    void BeginFindInFiles(IFindTextSource options);
    void StopFindInFiles();

    object SearchIndex { get; }
    bool IsFindingInFiles { get; }
  }
}
