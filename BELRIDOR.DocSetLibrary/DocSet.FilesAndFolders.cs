/*
 * Moves and copies files and folders on disk while keeping the matching database rows (File and
 * Folder, reached through DC) in step, and raises a DocSetChange event for each change. The
 * mutating methods raise DisableFileWatching on entry and lower it in a finally block, so the
 * counter returns to its prior value even when a step throws; nested calls such as Copy into
 * CopyFolder into CopyFile each add their own increment. Links are rewritten around each disk
 * operation: MakeAbsoluteLinks runs before the move or copy and MakeRelativeLinks after it,
 * against the new location. The query helpers lock DC and mostly copy results with ToList before
 * the lock is released.
 */
using System.Linq;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
  public partial class DocSet : BELRIDOR.AppLibrary.DisposableResponderController, System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Moves each url into the target folder under its own file name and returns the new paths in
    /// input order. Per item it clears a different item at the destination, gathers link data,
    /// moves on disk, re-parents the database row, commits, and then restores links and raises a
    /// rename event.
    /// </summary>
    public BELRIDOR.FoundationLibrary.IUrlList Move(BELRIDOR.FoundationLibrary.IUrlList files, BELRIDOR.DocSetLibrary.DatabaseModel.Folder target)
    {
      try
      {
        this.DisableFileWatching++;
        BELRIDOR.FoundationLibrary.IUrlList result = new BELRIDOR.FoundationLibrary.IUrlList();

        BELRIDOR.FoundationLibrary.IUrl tgt = this.GetAbsolutePath(target);

        foreach (BELRIDOR.FoundationLibrary.IUrl file in files)
        {
          BELRIDOR.FoundationLibrary.IUrl newpath = tgt.AddFile(file.Name);
          result.Add(newpath);

          // The Equals check keeps an item that is moved onto its own path from being removed
          // before the move.
          if (newpath.DoesExist() && !newpath.Equals(file))
          {
            this.Remove(newpath);
          }

          // The entry, its linking UI files and its absolutized links are all read while the item
          // still sits at its old path, so these steps must come before MoveFile.
          object en = this.GetEntry(file);
          System.Collections.Generic.IEnumerable<DocSetUIEntry> defs = this.EnumerateUIFilesLinkingTo(en);
          System.Collections.Generic.List<BELRIDOR.FoundationLibrary.BaseFile> rellinks = this.MakeAbsoluteLinks(en);

          this.FileSystem.MoveFile(file, newpath);

          // Any entry that is not a File is handled as a Folder, which is re-parented through
          // ParentID instead of FolderID.
          if (en is BELRIDOR.DocSetLibrary.DatabaseModel.File)
          {
            BELRIDOR.DocSetLibrary.DatabaseModel.File f = en as BELRIDOR.DocSetLibrary.DatabaseModel.File;
            f.FolderID = target.ID;
          }
          else
          {
            BELRIDOR.DocSetLibrary.DatabaseModel.Folder f = en as BELRIDOR.DocSetLibrary.DatabaseModel.Folder;
            f.ParentID = target.ID;
          }
          // Changes are committed once per item, so items already moved stay committed if a later
          // item throws.
          this.SubmitDatabaseChanges();

          // Links are made relative again against newpath, and UI files that linked to the old
          // path are pointed at the new one.
          this.MakeRelativeLinks(rellinks, file, newpath);
          this.RenameLinkSources(defs, file, newpath);

          if (en is BELRIDOR.DocSetLibrary.DatabaseModel.File)
          {
            this.RaiseDocSetChange(DocSetChangeType.FilesRenamed, file, newpath);
          }
          else
          {
            this.RaiseDocSetChange(DocSetChangeType.FolderRenamed, file, newpath);
          }
        }
        return result;
      }
      finally
      {
        this.DisableFileWatching--;
      }
    }

    /// <summary>
    /// Copies each url to the destination given for it in newFileMap; a url missing from the map
    /// makes the indexer throw. Folders go through CopyFolder, and files are copied only if they
    /// exist on disk. The result holds absolute paths for the copies that returned a row, so it can
    /// be shorter than coll.
    /// </summary>
    public BELRIDOR.FoundationLibrary.IUrlList Copy(BELRIDOR.FoundationLibrary.IUrlList coll, System.Collections.Generic.Dictionary<BELRIDOR.FoundationLibrary.IUrl, BELRIDOR.FoundationLibrary.IUrl> newFileMap)
    {
      try
      {
        this.DisableFileWatching++;
        BELRIDOR.FoundationLibrary.IUrlList result = new BELRIDOR.FoundationLibrary.IUrlList();
        foreach (BELRIDOR.FoundationLibrary.IUrl f in coll)
        {
          BELRIDOR.FoundationLibrary.IUrl newfile = newFileMap[f];
          object en = this.GetEntry(f);
          System.Collections.Generic.List<BELRIDOR.FoundationLibrary.BaseFile> relLinks = this.MakeAbsoluteLinks(en);
          if (en is BELRIDOR.DocSetLibrary.DatabaseModel.Folder)
          {
            BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder = this.CopyFolder(f, newfile);
            if (folder != null)
            {
              result.Add(this.GetAbsolutePath(folder));
            }
          }
          else if (f.DoesFileExist())
          {
            BELRIDOR.DocSetLibrary.DatabaseModel.File file = this.CopyFile(f, newfile);
            if (file != null)
            {
              result.Add(this.GetAbsolutePath(file));
            }
          }
          this.MakeRelativeLinks(relLinks, f, newfile);
        }
        return result;
      }
      finally
      {
        this.DisableFileWatching--;
      }
    }

    /// <summary>
    /// Copies a file into a database folder under its source name, replacing any file already
    /// there. The source's links are absolutized before the copy and then made relative against the
    /// copy. ScanFile then registers the new file in that folder before FilesCreated is raised.
    /// </summary>
    public BELRIDOR.DocSetLibrary.DatabaseModel.File CopyFile(
      BELRIDOR.FoundationLibrary.IUrl srcpath, BELRIDOR.DocSetLibrary.DatabaseModel.Folder target)
    {
      try
      {
        this.DisableFileWatching++;
        BELRIDOR.FoundationLibrary.IUrl tgt = this.GetAbsolutePath(target).AddFile(srcpath.Name);
        if (tgt.DoesFileExist())
        {
          this.FileSystem.DeleteFile(tgt, true);
        }

        object en = this.GetEntry(srcpath);
        System.Collections.Generic.List<BELRIDOR.FoundationLibrary.BaseFile> relLinks = this.MakeAbsoluteLinks(en);
        this.FileSystem.CopyFile(srcpath, tgt);
        this.MakeRelativeLinks(relLinks, srcpath, tgt);
        BELRIDOR.DocSetLibrary.DatabaseModel.File file = this.ScanFile(tgt, target, true);
        this.RaiseDocSetChange(DocSetChangeType.FilesCreated, tgt);
        return file;
      }
      finally
      {
        this.DisableFileWatching--;
      }
    }

    /// <summary>
    /// Unlike the folder overload, this copy rewrites no links. The target's containing folder is
    /// looked up first so that ScanFile can register the copy under it.
    /// </summary>
    public BELRIDOR.DocSetLibrary.DatabaseModel.File CopyFile(BELRIDOR.FoundationLibrary.IUrl srcpath, BELRIDOR.FoundationLibrary.IUrl targetpath)
    {
      try
      {
        this.DisableFileWatching++;
        BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder = this.GetFolder(targetpath.ToFolder());

        if (targetpath.DoesFileExist())
        {
          this.FileSystem.DeleteFile(targetpath, true);
        }
        this.FileSystem.CopyFile(srcpath, targetpath);
        BELRIDOR.DocSetLibrary.DatabaseModel.File file = this.ScanFile(targetpath, folder, true);
        this.RaiseDocSetChange(DocSetChangeType.FilesCreated, targetpath);
        return file;
      }
      finally
      {
        this.DisableFileWatching--;
      }
    }

    /// <summary>
    /// Recreates the source folder tree under targetpath, copying each folder's files through
    /// CopyFile(IUrl, Folder). That call rewrites links and raises FilesCreated per file, and one
    /// FoldersAdded follows for the whole copy.
    /// </summary>
    public BELRIDOR.DocSetLibrary.DatabaseModel.Folder CopyFolder(
      BELRIDOR.FoundationLibrary.IUrl srcpath, BELRIDOR.FoundationLibrary.IUrl targetpath)
    {
      try
      {
        this.DisableFileWatching++;
        this.GetFolder(targetpath.ToFolder());
        foreach (BELRIDOR.FoundationLibrary.IUrl subfolder in this.FileSystem.EnumerateAllFoldersIncludingRoot(srcpath))
        {
          // Each source folder's path relative to srcpath is rebuilt under targetpath. For
          // example, copying /a/ to /t/ maps source folder /a/b/ to relative b/ and so to /t/b/.
          BELRIDOR.FoundationLibrary.IUrl target = new BELRIDOR.FoundationLibrary.Url(targetpath, (BELRIDOR.FoundationLibrary.IUrl)subfolder.ToRelative(srcpath));
          this.FileSystem.CreateFolder(target);
          BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder = this.ScanFolder(target);

          foreach (BELRIDOR.FoundationLibrary.IUrl fsfile in this.FileSystem.EnumerateAllFiles(subfolder))
          {
            this.CopyFile(fsfile, folder);
          }
        }

        BELRIDOR.DocSetLibrary.DatabaseModel.Folder result = this.GetFolder(targetpath);
        this.RaiseDocSetChange(DocSetChangeType.FoldersAdded, targetpath);
        return result;
      }
      finally
      {
        this.DisableFileWatching--;
      }
    }

    /// <summary>
    /// Brings the database in line with one disk change and then raises the event. Paths under an
    /// excluded folder are ignored. Removal kinds rescan without an existence check, while other
    /// kinds decide between file and folder by what exists on disk. A path that is neither a file
    /// nor a folder raises no event.
    /// </summary>
    public void ScanAndNotify(DocSetChangeType what, BELRIDOR.FoundationLibrary.IUrl srcpath)
    {
      if (this.FileSystem.ExcludeFolders.FindPrefixerOrEqual(srcpath) != null)
      {
        return;
      }

      // The events below are raised while DC is still locked, so their handlers run under this
      // lock.
      lock (this.DC)
      {
        if (what == DocSetChangeType.FilesRemoved)
        {
          this.ScanFile(srcpath, false);
          this.RaiseDocSetChange(what, srcpath);
          return;
        }
        if (what == DocSetChangeType.FoldersRemoved)
        {
          this.ScanFolder(srcpath);
          this.RaiseDocSetChange(what, srcpath);
          return;
        }

        if (srcpath.DoesFileExist())
        {
          this.ScanFile(srcpath, true);
          this.RaiseDocSetChange(what, srcpath);
          return;
        }

        if (srcpath.DoesFolderExist())
        {
          this.ScanFolder(srcpath);
          // A new or changed folder also triggers a pass over file contents, which a single file
          // change does not.
          this.ScanFileContents();
          this.RaiseDocSetChange(what, srcpath);
          return;
        }
      }
    }

    /// <summary>
    /// Lazily yields UI entries that have a resource whose BindsStaticResource property matches
    /// name, ignoring case. The break yields each entry at most once, however many of its resources
    /// match.
    /// </summary>
    public System.Collections.Generic.IEnumerable<DocSetUIEntry> EnumerateUIFilesUsingVariable(string name)
    {
      foreach (DocSetUIEntry e in this.EnumerateUIFiles(true, true, true))
      {
        System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> r = e.GetResources();
        if (r == null)
        {
          continue;
        }

        foreach (System.Xml.Linq.XElement x in r)
        {
          string n = x.GetExtendedProperty("BindsStaticResource");
          if (n != null && n.ToLowerInvariant() == name.ToLowerInvariant())
          {
            yield return e;
            break;
          }
        }
      }
    }

    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.Folder> EnumerateAllFolders()
    {
      lock (this.DC)
      {
        // Where(f => true).ToList() copies the whole table while DC is locked.
        return this.DC.Folders.Where(f => true).ToList();
      }
    }

    public BELRIDOR.DocSetLibrary.DatabaseModel.File GetFileOrDefault(int id)
    {
      lock (this.DC)
      {
        // SingleOrDefault returns null when no row has the id and throws when more than one does.
        return this.DC.Files.SingleOrDefault(f => f.ID == id);
      }
    }

    public System.Collections.Generic.IEnumerable<BELRIDOR.FoundationLibrary.IUrl> EnumerateAllPaths()
    {
      foreach (BELRIDOR.DocSetLibrary.DatabaseModel.File f in this.EnumerateAllFiles())
      {
        yield return this.GetAbsolutePath(f);
      }
    }

    /// <summary>
    /// Returns an empty list when DC is null instead of locking on it.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.File> EnumerateAllFiles()
    {
      if (this.DC != null)
      {
        lock (this.DC)
        {
          return this.DC.Files.Where(f => true).ToList();
        }
      }
      else
      {
        return new System.Collections.Generic.List<BELRIDOR.DocSetLibrary.DatabaseModel.File>();
      }
    }

    /// <summary>
    /// A null pattern, "*" or "*.*" returns every file without building a LIKE query.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.File> EnumerateAllFiles(string pattern)
    {
      if (pattern == null || pattern == "*" || pattern == "*.*")
      {
        return this.EnumerateAllFiles();
      }
      return this.EnumerateAllFiles1(pattern);
    }

    /// <summary>
    /// A pattern containing ';' is treated as a list of patterns. Otherwise only '*' is translated,
    /// so "*.xaml" becomes the LIKE pattern "%.xaml", and other characters pass to LIKE unchanged.
    /// </summary>
    protected System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.File> EnumerateAllFiles1(string pattern)
    {
      if (pattern.Contains(";"))
      {
        return this.EnumerateAllFilesWithPatterList(pattern);
      }
      lock (this.DC)
      {
        string sqlpattern = pattern.Replace("*", "%");
        return this.DC.Files.Where(f => System.Data.Linq.SqlClient.SqlMethods.Like(f.Name, sqlpattern)).ToList();
      }
    }

    /// <summary>
    /// Runs one query per ';'-separated pattern and holds the lock only during each query. A file
    /// that matches two patterns is yielded twice.
    /// </summary>
    protected System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.File> EnumerateAllFilesWithPatterList(string patternList)
    {
      string[] patterns = patternList.Split(new char[] { ';' });
      foreach (string pattern in patterns)
      {
        System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.File> matches;
        lock (this.DC)
        {
          string sqlpattern = pattern.Replace("*", "%");
          matches = this.DC.Files.Where(f => System.Data.Linq.SqlClient.SqlMethods.Like(f.Name, sqlpattern)).ToList();
        }
        foreach (BELRIDOR.DocSetLibrary.DatabaseModel.File f in matches)
        {
          yield return f;
        }
      }
    }

    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.Folder> EnumerateFolders(BELRIDOR.FoundationLibrary.IUrl root)
    {
      BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder = this.GetFolder(root);
      return this.EnumerateFolders(folder);
    }

    /// <summary>
    /// Returns only the direct children of folder, or an empty list when folder is null.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.Folder> EnumerateFolders(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      if (folder == null)
      {
        return new System.Collections.Generic.List<BELRIDOR.DocSetLibrary.DatabaseModel.Folder>();
      }
      lock (this.DC)
      {
        return this.DC.Folders.Where(f => f.ParentID == folder.ID).ToList();
      }
    }

    /// <summary>
    /// Depth-first, pre-order walk: each child is yielded before its own descendants, and folder
    /// itself is not included.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.Folder> EnumerateAllFolders(
      BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      foreach (BELRIDOR.DocSetLibrary.DatabaseModel.Folder f in this.EnumerateFolders(folder))
      {
        yield return f;

        foreach (BELRIDOR.DocSetLibrary.DatabaseModel.Folder f2 in this.EnumerateAllFolders(f))
        {
          yield return f2;
        }
      }
    }

    /// <summary>
    /// folder must not be null, since its ID is read inside the query.
    /// </summary>
    public bool HasFolders(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      lock (this.DC)
      {
        return this.DC.Folders.Where(f => f.ParentID == folder.ID).FirstOrDefault() != null;
      }
    }

    public bool HasFiles(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      lock (this.DC)
      {
        return this.DC.Files.Where(f => f.FolderID == folder.ID).FirstOrDefault() != null;
      }
    }

    /// <summary>
    /// The non-null case returns the query itself without ToList, so it runs when enumerated, after
    /// the lock has been released.
    /// </summary>
    public System.Collections.Generic.IEnumerable<BELRIDOR.DocSetLibrary.DatabaseModel.File> EnumerateFiles(
      BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      lock (this.DC)
      {
        if (folder == null)
        {
          return new System.Collections.Generic.List<BELRIDOR.DocSetLibrary.DatabaseModel.File>();
        }
        return this.DC.Files.Where(f => f.FolderID == folder.ID);
      }
    }

    /// <summary>
    /// Yields subfolders first, then files. For a null folder a single null is yielded, and then
    /// both loops yield nothing because the helpers return empty lists for null.
    /// </summary>
    public System.Collections.Generic.IEnumerable<object> EnumerateAll(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      if (folder == null)
      {
        yield return null;
      }
      foreach (BELRIDOR.DocSetLibrary.DatabaseModel.Folder f in this.EnumerateFolders(folder))
      {
        yield return f;
      }
      foreach (BELRIDOR.DocSetLibrary.DatabaseModel.File f in this.EnumerateFiles(folder))
      {
        yield return f;
      }
    }

    /// <summary>
    /// Yields the folder's own files, then the files of each descendant in the pre-order of
    /// EnumerateAllFolders.
    /// </summary>
    public System.Collections.Generic.IEnumerable<object> EnumerateAllFiles(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      foreach (BELRIDOR.DocSetLibrary.DatabaseModel.File f in this.EnumerateFiles(folder))
      {
        yield return f;
      }

      foreach (BELRIDOR.DocSetLibrary.DatabaseModel.Folder subfolder in this.EnumerateAllFolders(folder))
      {
        foreach(BELRIDOR.DocSetLibrary.DatabaseModel.File f in this.EnumerateFiles(subfolder))
        {
          yield return f;
        }
      }
    }

    /// <summary>
    /// The root is the row whose ParentID is 0. SingleOrDefault throws if more than one such row
    /// exists.
    /// </summary>
    public BELRIDOR.DocSetLibrary.DatabaseModel.Folder GetRootFolder()
    {
      lock (this.DC)
      {
        BELRIDOR.DocSetLibrary.DatabaseModel.Folder result = this.DC.Folders.SingleOrDefault(f => f.ParentID == 0);
        return result;
      }
    }

    public BELRIDOR.DocSetLibrary.DatabaseModel.Folder GetSubfolder(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder, string name)
    {
      lock (this.DC)
      {
        return this.DC.Folders.SingleOrDefault(f => f.ParentID == folder.ID && f.Name == name);
      }
    }

    /// <summary>
    /// Builds the folder's path relative to the root by walking parents and collecting names until
    /// it reaches the root, whose own name is left out. With root &gt; docs &gt; img the names are
    /// reversed and joined as "docs/img", and a trailing slash gives "docs/img/". For the root
    /// itself the list is empty and no slash is added.
    /// </summary>
    public BELRIDOR.FoundationLibrary.IUrl GetPath(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      if (this.DC == null)
      {
        return null;
      }

      BELRIDOR.FoundationLibrary.StringList coll = new BELRIDOR.FoundationLibrary.StringList();
      BELRIDOR.DocSetLibrary.DatabaseModel.Folder current = folder;
      while (current != null && current.ParentID != 0)
      {
        coll.Add(current.Name);
        current = this.GetParentFolder(current);
      }

      coll.Reverse();
      string result = coll.ToString("/");
      if (!result.IsNull())
      {
        result += "/";
      }

      return new BELRIDOR.FoundationLibrary.Url(result);
    }

    public BELRIDOR.FoundationLibrary.IUrl GetAbsolutePath(BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder)
    {
      if (this.DC == null)
      {
        return null;
      }

      // The relative path from GetPath is resolved against BaseFolder.
      return new BELRIDOR.FoundationLibrary.Url(this.BaseFolder, this.GetPath(folder));
    }

    public BELRIDOR.FoundationLibrary.IUrl GetAbsolutePath(BELRIDOR.DocSetLibrary.DatabaseModel.File file)
    {
      if (this.DC == null)
      {
        return null;
      }

      return new BELRIDOR.FoundationLibrary.Url(this.BaseFolder, this.GetPath(file));
    }

    /// <summary>
    /// Appends the file name to its folder's relative path, for example "docs/img/" and "a.png"
    /// give "docs/img/a.png".
    /// </summary>
    public BELRIDOR.FoundationLibrary.IUrl GetPath(BELRIDOR.DocSetLibrary.DatabaseModel.File file)
    {
      if (this.DC == null)
      {
        return null;
      }

      lock (this.DC)
      {
        BELRIDOR.DocSetLibrary.DatabaseModel.Folder folder = this.GetFolder(file);
        return new BELRIDOR.FoundationLibrary.Url(this.GetPath(folder), file.Name);
      }
    }

    public BELRIDOR.DocSetLibrary.DatabaseModel.File FindFirstFileWithExtension(string ext)
    {
      lock (this.DC)
      {
        // Only the argument is lowered, so a match needs the stored Extension to be lower case.
        ext = ext.ToLowerInvariant();
        return this.DC.Files.FirstOrDefault(f => f.Extension == ext);
      }
    }

    /// <summary>
    /// Renames a table pattern in every loaded XAML page that uses it. File ids come from the
    /// ElementTablePatterns rows that carry the old name. Files that are not loaded as a
    /// XamlPageFile are skipped, and a page is saved and rescanned only when at least one element
    /// was changed.
    /// </summary>
    public void UpdateTablePatternUsers(string oldname, string newname)
    {
      lock (this.DC)
      {
        System.Linq.IQueryable<int> fs = this.DC.ElementTablePatterns.Where(p => p.Name == oldname)
          .Select(p => p.FileID).Distinct();
        foreach (int v in fs)
        {
          BELRIDOR.DocSetLibrary.DatabaseModel.File f = this.DC.Files.SingleOrDefault(p => p.ID == v);
          if (f != null)
          {
            BELRIDOR.FoundationLibrary.IUrl p = this.GetAbsolutePath(f);
            BELRIDOR.AppLibrary.XamlPageFile xp = this.GetLoadedFile(p) as BELRIDOR.AppLibrary.XamlPageFile;
            if (xp != null)
            {
              int tmod = 0;
              foreach (var xmle in xp.Root.DescendantsAndSelf())
              {
                string pat_name = xmle.GetExtendedProperty("TablePattern");
                if (!pat_name.IsNull() && pat_name == oldname)
                {
                  xmle.SetExtendedProperty("TablePattern", newname);
                  tmod += 1;
                }
              }

              if (tmod > 0)
              {
                xp.Save();
                this.ScanFile(p, true);
              }
            }
          }
        }
      }
    }

    private void SetFoldersLoaded()
    {
      this.Status = DocSetStatus.FoldersLoaded;
    }

    private void SetFilesLoaded()
    {
      this.Status = DocSetStatus.FilesLoaded;
    }

    private void SetFilesContentLoaded()
    {
      this.Status = DocSetStatus.FilesContentLoaded;
    }

    private void SetFullyLoaded()
    {
      this.Status = DocSetStatus.FullyLoaded;
    }

    private bool HasLinksFrom(object p)
    {
      // Returns true when EnumerateLinksFrom yields at least one non-null link for the entry.
      return this.EnumerateLinksFrom(p).FirstOrDefault() != null;
    }
  }
}
