/*
 * Static category names, where each property returns its own name as a string, for example
 * SaveFileAs returns "SaveFileAs", so callers can share the spelling instead of repeating
 * literals.
 */
using System.Windows;

namespace BELRIDOR.AppLibrary
{
    public abstract class ApplicationTrackerFileCategories
    {
        public static string OpenFile
        {
            get { return "OpenFile"; }
        }

        public static string SaveFile
        {
            get { return "SaveFile"; }
        }

        public static string SaveFileAs
        {
            get { return "SaveFileAs"; }
        }

        public static string SaveFileTo
        {
            get { return "SaveFileTo"; }
        }

        public static string SendFile
        {
            get { return "SendFile"; }
        }
    }
}
