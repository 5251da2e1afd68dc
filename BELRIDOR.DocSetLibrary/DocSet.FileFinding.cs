using System;
using System.Collections.Generic;
using System.Linq;
using BELRIDOR.AppLibrary;
using BELRIDOR.DocSetLibrary.DatabaseModel;

using DB = BELRIDOR.DocSetLibrary.DatabaseModel;

namespace BELRIDOR.DocSetLibrary
{
    public partial class DocSet
        : DisposableResponderController, System.ComponentModel.INotifyPropertyChanged
    {
        public IEnumerable<DocSetUIEntry> AllDocumentsAndFolders
        {
            get
            {
                if (DC != null)
                {
                    // The lock is taken on the first MoveNext and held until enumeration finishes
                    // or the enumerator is disposed, so callers should not hold this sequence open
                    // across other work on DC.
                    lock (DC)
                    {
                        // links that belong to this docset but don't point at a file
                        foreach (Link link in DC.Links.Where(l => l.LinkIsWithinDocSet && l.TargetFileID == null))
                        {
                            yield return DocSetUIEntry.GetShared(this, link);
                        }
                    }
                }
            }
        }

        IEnumerable<DocSetUIEntry> FindFiles(string name)
        {
            // We want to find all files whose name matches our input AND which have
            // associated conditions, so we do the following query on the conditions table:
            lock (DC)
            {
                // Distinct keeps a file with several matching conditions from being returned more
                // than once.
                IEnumerable<int> IDs =
                    (from c in DC.Conditions
                     where c.Name == name
                     select c.FileID).Distinct();

                // and then we iterate over ths and return corresponding files:
                foreach (int fileID in IDs)
                {
                    // ff is null when no file has this ID, and more than one match throws.
                    File ff =
                        (from p in DC.Files
                         where p.ID == fileID
                         select p).SingleOrDefault();

                    yield return DocSetUIEntry.GetShared(this, ff);
                }
            }
        }

        #region Mysterious file finding code

        public IEnumerable<DB.File> EnumerateFilesLinkingTo(object entry)
        {
            // for a file: every file that holds a link to it.  for a folder:
            // every file that holds a link to a file within that folder.
            lock (DC)
            {
                // An entry that is neither a Folder nor a File yields nothing.
                Folder folder = entry as Folder;
                File file = entry as File;

                if (file != null)
                {
                    var linksToFile =
                        (from f in DC.Links
                         where f.TargetFileID != null && f.TargetFileID.Value == file.ID
                         select f).Distinct();

                    foreach (Link link in linksToFile)
                    {
                        // Single throws if the source file is missing. A file holding two links to
                        // the target is yielded twice.
                        yield return DC.Files.Single(f => f.ID == link.SourceFileID);
                    }
                }

                if (folder != null)
                {
                    foreach (Link link in DC.Links.Where(l => l.TargetFileID != null))
                    {
                        // Links whose target ID has no file row are skipped.
                        File target = DC.Files.SingleOrDefault(ff => ff.ID == link.TargetFileID);

                        if (target != null && IsFileWithinFolder(target, folder))
                        {
                            yield return DC.Files.Single(ff => ff.ID == link.SourceFileID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, a null or unsupported entry throws NotSupportedException on
        /// the first MoveNext, not when the method is called.
        /// </summary>
        public IEnumerable<DB.File> EnumerateAllFiles(object entry)
        {
            // it's nice and simple: submit this object.  if it's null
            // or not a Folder or a File, throw an exception: you're submitting
            // en error.

            File file = entry as File;
            Folder folder = entry as Folder;

            if (file != null)   // it's a file
            {
                // if it has link (i _think_ all web links are in here)
                if (EnumerateLinksFrom(file).FirstOrDefault() != null)
                {
                    yield return file;
                    // this'd we the only file.
                }
                yield break;
            }

            // so it's not a file for sure. ok, it has to be a folder
            if (folder != null)
            {
                var linkedFiles =
                    EnumerateAllFiles(folder).Distinct().Where
                     (ff => GetLinkedFileSuppression(ff));

                foreach (File f in linkedFiles)
                {
                    yield return f;
                }
            }
            else
            {
                // if the object is not a file or a folder, this is an error
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
