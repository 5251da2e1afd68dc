namespace BELRIDOR.AppLibrary
{
  /// <summary>The page a frame shows while it animates from one slide to the next</summary>
  public interface ITransitionPage
  {
    string Title { get; set; }
    PageSimulator NextSlide { get; set; }
    PageSimulator PreviousSlide { get; set; }
  }
}
