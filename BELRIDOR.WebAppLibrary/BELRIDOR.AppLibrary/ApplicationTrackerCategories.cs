/*
 * Central set of category name strings for the application tracker, exposed as static read-only
 * properties. Simple categories return string literals. The File_ and Help_ composites combine a
 * parent category with a sub-category through ApplicationTracker.FormatLongCategory. The
 * sub-category names are not defined here but forwarded from ApplicationTrackerHelpCategories and
 * ApplicationTrackerFileCategories, so this class and those libraries share the same values.
 */
using System;
using System.ServiceModel;
using BELRIDOR.Services.Encyclopedia;
using BELRIDOR.Collections;

namespace BELRIDOR.AppLibrary
{
    /// <summary>
    /// Declared abstract with only static members, so it is never instantiated and serves purely as
    /// a holder of names.
    /// </summary>
    public abstract class ApplicationTrackerCategories
    {
        #region ApplicationTracker-level categories
        /// <summary>
        /// Plain literal categories; each getter returns the same constant text on every call.
        /// </summary>
        public static string Command { get { return "Command"; } }
        public static string NonUserCommand { get { return "NonUserCommand"; } }
        public static string CommandHandlers { get { return "CommandHandlers"; } }
        public static string CommandHandlersReverse { get { return "CommandHandlersReverse"; } }

        public static string Exception { get { return "Exception"; } }
        public static string CommandExceptions { get { return "CommandExceptions"; } }

        // File dialog commands
        public static string File { get { return "File"; } }
        /// <summary>
        /// Composite names are rebuilt on every access by calling FormatLongCategory with the
        /// parent and the sub-category. Because these are getters rather than static field
        /// initializers, they can refer to OpenFile and the other names declared further down,
        /// whatever the declaration order.
        /// </summary>
        public static string File_OpenFile { get { return ApplicationTracker.FormatLongCategory(File, OpenFile); } }
        public static string File_SaveFile { get { return ApplicationTracker.FormatLongCategory(File, SaveFile); } }
        public static string File_SaveFileAs { get { return ApplicationTracker.FormatLongCategory(File, SaveFileAs); } }
        public static string File_SaveFileTo { get { return ApplicationTracker.FormatLongCategory(File, SaveFileTo); } }
        public static string File_SendFile { get { return ApplicationTracker.FormatLongCategory(File, SendFile); } }
        /// <summary>
        /// Warning, Custom and Help sit among the File composites, but they are standalone
        /// top-level categories; Help is the parent used by the Help_ composites below.
        /// </summary>
        public static string Warning { get { return "Warning"; } }
        public static string Custom { get { return "Custom"; } }
        public static string Help { get { return "Help"; } }

        // Help Commands
        public static string Help_Search { get { return ApplicationTracker.FormatLongCategory(Help, Search); } }
        public static string Help_SearchWithNoResult { get { return ApplicationTracker.FormatLongCategory(Help, SearchWithNoResult); } }
        public static string Help_Topic { get { return ApplicationTracker.FormatLongCategory(Help, Topic); } }
        public static string Help_TopicId { get { return ApplicationTracker.FormatLongCategory(Help, TopicId); } }
        public static string Help_MissingId { get { return ApplicationTracker.FormatLongCategory(Help, MissingId); } }
        public static string Help_IndexTerm { get { return ApplicationTracker.FormatLongCategory(Help, IndexTerm); } }
        public static string Help_FavoriteSearchPhrase { get { return ApplicationTracker.FormatLongCategory(Help, FavoriteSearchPhrase); } }
        public static string Help_FavoriteTopic { get { return ApplicationTracker.FormatLongCategory(Help, FavoriteTopic); } }
        #endregion

        #region Share categories with other libraries
        /// <summary>
        /// Pass-throughs to the help library's names, so this class keeps no copy of its own and
        /// any change there reaches the Help_ composites above.
        /// </summary>
        public static string Topic { get { return ApplicationTrackerHelpCategories.Topic; } }
        public static string TopicId { get { return ApplicationTrackerHelpCategories.TopicId; } }
        public static string MissingId { get { return ApplicationTrackerHelpCategories.MissingId; } }
        public static string IndexTerm { get { return ApplicationTrackerHelpCategories.IndexTerm; } }
        public static string Search { get { return ApplicationTrackerHelpCategories.Search; } }
        public static string SearchWithNoResult { get { return ApplicationTrackerHelpCategories.SearchWithNoResult; } }
        public static string FavoriteTopic { get { return ApplicationTrackerHelpCategories.FavoriteTopic; } }
        public static string FavoriteSearchPhrase { get { return ApplicationTrackerHelpCategories.FavoriteSearchPhrase; } }

        /// <summary>
        /// The same forwarding for file sub-categories, which feed the File_ composites.
        /// </summary>
        public static string OpenFile { get { return ApplicationTrackerFileCategories.OpenFile; } }
        public static string SaveFile { get { return ApplicationTrackerFileCategories.SaveFile; } }
        public static string SaveFileAs { get { return ApplicationTrackerFileCategories.SaveFileAs; } }
        public static string SaveFileTo { get { return ApplicationTrackerFileCategories.SaveFileTo; } }
        public static string SendFile { get { return ApplicationTrackerFileCategories.SendFile; } }
        #endregion
    }
}
