/*
 * Holds a fixed set of category names as static read-only properties, each returning a string
 * identical to its own name. The class is abstract, so it serves only as a holder and cannot be
 * instantiated.
 */
namespace BELRIDOR.AppLibrary
{
    public abstract class ApplicationTrackerHelpCategories
    {
        public static string Topic { get { return "Topic"; } }
        public static string TopicId { get { return "TopicId"; } }
        public static string MissingId { get { return "MissingId"; } }
        public static string IndexTerm { get { return "IndexTerm"; } }
        public static string Search { get { return "Search"; } }
        public static string SearchWithNoResult { get { return "SearchWithNoResult"; } }
        public static string FavoriteTopic { get { return "FavoriteTopic"; } }
        public static string FavoriteSearchPhrase { get { return "FavoriteSearchPhrase"; } }
    }
}
