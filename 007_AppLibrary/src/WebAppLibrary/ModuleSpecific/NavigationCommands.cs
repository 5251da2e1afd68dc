using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
   public static class NavigationCommands
   {
       #region Properties (16)
       public static RoutedUICommand BrowseBack
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand BrowseForward
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand BrowseHome
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand BrowseStop
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand DecreaseZoom
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand Favorites
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand FirstPage
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand GoToPage
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand IncreaseZoom
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand LastPage
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand NavigateJournal
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand NextPage
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand PreviousPage
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand Refresh
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand Search
       {
           get { return new RoutedUICommand(); }
       }

       public static RoutedUICommand Zoom
       {
           get { return new RoutedUICommand(); }
       }
       #endregion Properties
   }
}
