/*
 * Declares the delegate for doc set events and three enums: the kinds of output a target can
 * build, the kinds of file and folder change reported for a doc set, and how far a doc set is
 * loaded.
 */
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
    public delegate void DocSetEventHandler(object sender, DocSetEventArgs e);

    public enum TargetType
    {
        XamlHelp,
        XamlHelpCompressed,
        SilverlightHelp,
        SilverlightHelpCompressed,
        SilverlightSurvey,
        SilverlightQuiz,
        SilverlightBallot,
        SilverlightDocSet,
        SilverlightDocSet4Mobile,
        SilverlightHelp4Mobile,
        SilverlightSurvey4Mobile,
        SilverlightSlideshow,
        XPS,
        CHM,
        PDF,
        WebHelp,
        XamlTooltips
    }

    public enum DocSetChangeType
    {
        FilesAdded,
        FilesChanged,
        FilesRemoved,
        FilesCreated,
        FilesRenamed,
        FoldersAdded,
        FoldersRemoved,
        FolderCreated,
        FolderRenamed,
    }

    public enum DocSetStatus
    {
        /// <summary>
        /// Unloaded is the first member, so it is the value of a DocSetStatus that was never
        /// assigned.
        /// </summary>
        Unloaded,
        FoldersLoaded,
        FilesLoaded,
        FilesContentLoaded,
        FullyLoaded
    }
}
