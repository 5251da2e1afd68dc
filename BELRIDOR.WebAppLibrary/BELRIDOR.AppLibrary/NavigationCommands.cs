/*
 * Defines a fixed set of navigation, paging, zoom and search commands as shared RoutedUICommand
 * objects that the application's UI can bind to by reference. Each command is created once, when
 * the class is first used, and stored in a static readonly field. Each is exposed through a
 * getter-only property. No command is given a name, text, owner type or input gesture, so any key
 * bindings or labels must be added where the commands are used.
 */
using System.Windows.Input;

namespace BELRIDOR.AppLibrary
{
   /// <summary>
   /// These instances are separate objects from any other command objects with the same names, such
   /// as those in System.Windows.Input. A CommandBinding made for one of them only fires when that
   /// exact instance is raised.
   /// </summary>
   public static class NavigationCommands
   {
       #region Properties (16)
       /// <summary>
       /// The parameterless constructor leaves Text and Name empty, so code that shows a command's
       /// text gets nothing from these objects. Every other field below follows this same pattern.
       /// </summary>
       private static readonly RoutedUICommand _browseBack = new RoutedUICommand();
       public static RoutedUICommand BrowseBack
       {
           get { return _browseBack; }
       }

       private static readonly RoutedUICommand _browseForward = new RoutedUICommand();
       public static RoutedUICommand BrowseForward
       {
           get { return _browseForward; }
       }

       private static readonly RoutedUICommand _browseHome = new RoutedUICommand();
       public static RoutedUICommand BrowseHome
       {
           get { return _browseHome; }
       }

       private static readonly RoutedUICommand _browseStop = new RoutedUICommand();
       public static RoutedUICommand BrowseStop
       {
           get { return _browseStop; }
       }

       private static readonly RoutedUICommand _decreaseZoom = new RoutedUICommand();
       public static RoutedUICommand DecreaseZoom
       {
           get { return _decreaseZoom; }
       }

       private static readonly RoutedUICommand _favorites = new RoutedUICommand();
       public static RoutedUICommand Favorites
       {
           get { return _favorites; }
       }

       private static readonly RoutedUICommand _firstPage = new RoutedUICommand();
       public static RoutedUICommand FirstPage
       {
           get { return _firstPage; }
       }

       private static readonly RoutedUICommand _goToPage = new RoutedUICommand();
       public static RoutedUICommand GoToPage
       {
           get { return _goToPage; }
       }

       private static readonly RoutedUICommand _increaseZoom = new RoutedUICommand();
       public static RoutedUICommand IncreaseZoom
       {
           get { return _increaseZoom; }
       }

       private static readonly RoutedUICommand _lastPage = new RoutedUICommand();
       public static RoutedUICommand LastPage
       {
           get { return _lastPage; }
       }

       private static readonly RoutedUICommand _navigateJournal = new RoutedUICommand();
       public static RoutedUICommand NavigateJournal
       {
           get { return _navigateJournal; }
       }

       private static readonly RoutedUICommand _nextPage = new RoutedUICommand();
       public static RoutedUICommand NextPage
       {
           get { return _nextPage; }
       }

       private static readonly RoutedUICommand _previousPage = new RoutedUICommand();
       public static RoutedUICommand PreviousPage
       {
           get { return _previousPage; }
       }

       private static readonly RoutedUICommand _refresh = new RoutedUICommand();
       public static RoutedUICommand Refresh
       {
           get { return _refresh; }
       }

       private static readonly RoutedUICommand _search = new RoutedUICommand();
       public static RoutedUICommand Search
       {
           get { return _search; }
       }

       /// <summary>
       /// The last of the 16 commands; adding one means adding a field and a getter-only property
       /// in the same way.
       /// </summary>
       private static readonly RoutedUICommand _zoom = new RoutedUICommand();
       public static RoutedUICommand Zoom
       {
           get { return _zoom; }
       }
       #endregion Properties
   }
}
