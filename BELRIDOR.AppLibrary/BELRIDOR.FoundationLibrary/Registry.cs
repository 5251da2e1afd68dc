/*
 * Wraps one Windows registry key as a settings store addressed by paths that SyncPath splits on
 * slashes or backslashes. The constructors turn a hive name or a parent key into the root key,
 * opening each subkey and, in writable mode, creating any that are missing. Every read or write
 * walks from the root through all path elements but the last, which names the value. Keys opened
 * along the way are parked in ThingsToDispose and closed by ReleaseKeys at the start of the next
 * walk or on Dispose. Static properties hand out lazily built instances, and static helpers read
 * ClassesRoot and App Paths to list programs for a file.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELRIDOR.FoundationLibrary
{
    public class Registry: Disposable
    {
        #region MEMBERS
        /// <summary>
        /// The key every relative path starts from. It is null when construction could not open it,
        /// for example a missing path in read-only mode, or a null parent; most readers then fall
        /// back to their defaults.
        /// </summary>
        private Microsoft.Win32.RegistryKey _mRootKey;
        private RegistryMode _mMode;


        /// <summary>
        /// Cached instances behind the static properties below. Each is built on first get without
        /// locking, and assigning null makes the next get build a fresh one.
        /// </summary>
        static Registry _smShared;
        static Registry _smSharedVersion;
        static Registry _smSharedCompany;
        static Registry _smSharedLocalMachine;
        static Registry _smSharedCompanyLocalMachine;
        static Registry _smReadOnlySharedCompanyLocalMachine;
        #endregion
        #region MUTATORS
        /// <summary>
        /// The numeric and date overloads all store a string produced by Value.GetStringValue, so
        /// the registry holds REG_SZ text rather than DWORD or QWORD data.
        /// </summary>
        public void Set(string pathsrc, float value)
        {
            Set(pathsrc, Value.GetStringValue(value));
        }
        public void Set(string pathsrc, DateTime value)
        {
            Set(pathsrc, Value.GetStringValue(value));
        }
        public void Set(string pathsrc, double value)
        {
            Set(pathsrc, Value.GetStringValue(value));
        }
        public void Set(string pathsrc, int value)
        {
            Set(pathsrc, Value.GetStringValue(value));
        }
        public void Set(string pathsrc, long value)
        {
            Set(pathsrc, Value.GetStringValue(value));
        }
        public void Set(string pathsrc, decimal value)
        {
            Set(pathsrc, Value.GetStringValue(value));
        }
        /// <summary>
        /// A null value removes the named value instead of writing it. Otherwise the walk creates
        /// any missing subkeys first, because GetValueKey is called writable.
        /// </summary>
        public void Set(SyncPath spath, string value)
        {
            // Closes keys left open by the previous walk before a new one starts.
            ReleaseKeys();

            if (value == null)
            {
                DeleteValueKey(spath);
                return;
            }

            RegistryKey valuekey = GetValueKey(spath, true);
            if (valuekey != null)
                valuekey.SetValue(spath.Last, value);
        }
        /// <summary>
        /// RegistryKey.SetValue stores a string array as a multi-string value, which GetStringArray
        /// later returns unchanged.
        /// </summary>
        protected void Set(SyncPath spath, string[] value)
        {
            if (value == null)
            {
                DeleteValueKey(spath);
                return;
            }

            RegistryKey valuekey = GetValueKey(spath, true);
            if (valuekey != null)
                valuekey.SetValue(spath.Last, value);
        }
        /// <summary>
        /// Stores bool.ToString, so the text is "True" or "False"; GetBool reads it back through
        /// Value.GetBoolValue.
        /// </summary>
        public void Set(string pathsrc, bool value)
        {
            Set(pathsrc, value.ToString());
        }
        public void Set(string pathsrc, string value)
        {
            SyncPath spath = new SyncPath(pathsrc);
            Set(spath, value);
        }
        public void Set(string name, IEnumerable<string> list)
        {
            SyncPath spath = new SyncPath(name);

            Set(spath, list.ToArray());
        }
        public void Set(SyncPath spath, IEnumerable<string> list)
        {
            Set(spath, list.ToArray());
        }
        #endregion
        #region PROPERTIES
        #region MODE
        public RegistryMode Mode
        {
            get { return _mMode; }
            private set
            {
                this._mMode = value;
            }
        }
        #endregion
        #region ISWRITABLE
        /// <summary>
        /// Drives every open and create in this class: walks open subkeys with write access and
        /// create missing ones only when this is true.
        /// </summary>
        public bool IsWritable
        {
            get { return this.Mode == RegistryMode.Writable; }
        }
        #endregion
        #region ROOTKEY
        public RegistryKey RootKey
        {
            get { return this._mRootKey; }
            // Setting a new key closes the previous root. The new key may have been cached as an
            // intermediate while GetKey walked to it, so it is taken out of ThingsToDispose;
            // otherwise the next ReleaseKeys would close the key now serving as root.
            private set
            {
                if (this._mRootKey == value)
                    return;

                if (this._mRootKey != null)
                    this._mRootKey.Close();

                if (this.ThingsToDispose.Contains(value))
                    this.ThingsToDispose.Remove(value);

                this._mRootKey = value;
            }
        }
        #endregion
        #region SHARED
        /// <summary>
        /// Writable per-user store at CurrentUser/Software/{Company}/{ProgramTitle}, built from
        /// GlobalVariables on first use.
        /// </summary>
        public static Registry Shared
        {
            get
            {
                if (Registry._smShared == null)
                {
                    string lpath = "CurrentUser/Software/" + GlobalVariables.Company + "/" + GlobalVariables.ProgramTitle;
                    Registry._smShared = new Registry(RegistryMode.Writable, lpath);
                }

                return Registry._smShared;
            }
            set
            {
                Registry._smShared = value;
            }
        }
        #endregion
        #region READONLYSHAREDCOMPANYLOCALMACHINE
        /// <summary>
        /// Same LocalMachine path as SharedCompanyLocalMachine but opened read-only. Nothing is
        /// created, so RootKey stays null if the key is absent.
        /// </summary>
        public static Registry ReadOnlySharedCompanyLocalMachine
        {
            get
            {
                if (Registry._smReadOnlySharedCompanyLocalMachine == null)
                {
                    string lpath = "LocalMachine/Software/" + GlobalVariables.Company + "/Shared";
                    Registry._smReadOnlySharedCompanyLocalMachine = new Registry(RegistryMode.ReadOnly, lpath);
                }

                return Registry._smReadOnlySharedCompanyLocalMachine;
            }
            set
            {
                Registry._smReadOnlySharedCompanyLocalMachine = value;
            }
        }
        #endregion
        #region SHAREDCOMPANYLOCALMACHINE
        /// <summary>
        /// Opening LocalMachine writable needs write access to that hive; missing subkeys on the
        /// path are created.
        /// </summary>
        public static Registry SharedCompanyLocalMachine
        {
            get
            {
                if (Registry._smSharedCompanyLocalMachine == null)
                {
                    string lpath = "LocalMachine/Software/" + GlobalVariables.Company + "/Shared";
                    Registry._smSharedCompanyLocalMachine = new Registry(RegistryMode.Writable, lpath);
                }

                return Registry._smSharedCompanyLocalMachine;
            }
            set
            {
                Registry._smSharedCompanyLocalMachine = value;
            }
        }
        #endregion
        #region SHAREDLOCALMACHINE
        public static Registry SharedLocalMachine
        {
            get
            {
                if (Registry._smSharedLocalMachine == null)
                {
                    string lpath = "LocalMachine/Software/" + GlobalVariables.Company + "/" + GlobalVariables.ProgramTitle;

                    Registry._smSharedLocalMachine = new Registry(RegistryMode.Writable, lpath);
                }

                return Registry._smSharedLocalMachine;
            }
            set
            {
                Registry._smSharedLocalMachine = value;
            }
        }
        #endregion
        #region SHAREDCOMPANY
        /// <summary>
        /// Uses the mode-only constructor, so it points at CurrentUser/Software/{Company}/Shared.
        /// </summary>
        public static Registry SharedCompany
        {
            get
            {
                if (Registry._smSharedCompany == null)
                {
                    Registry._smSharedCompany = new Registry(RegistryMode.Writable);
                }

                return Registry._smSharedCompany;
            }
            set
            {
                Registry._smSharedCompany = value;
            }
        }
        #endregion
        #region SHAREDVERSION
        /// <summary>
        /// A child of Shared at a subkey named by GlobalVariables.ProgramVersion. Reading this
        /// first also builds Shared.
        /// </summary>
        public static Registry SharedProgramVersion
        {
            get
            {
                if (Registry._smSharedVersion == null)
                {
                    Registry._smSharedVersion = new Registry(Registry.Shared, GlobalVariables.ProgramVersion);
                }

                return Registry._smSharedVersion;
            }
            set
            {
                Registry._smSharedVersion = value;
            }
        }
        #endregion
        #endregion
        #region CONSTRUCTION

        /// <summary>
        /// RootKey is still null during construction, so GetKey reads the first path element as a
        /// hive name. ReleaseKeys then closes the intermediate keys, leaving only the root open.
        /// </summary>
        public Registry(RegistryMode mode)
        {
            this._mMode = mode;
            SyncPath src = new SyncPath("CurrentUser/Software/{0}/Shared".Fmt(GlobalVariables.Company));
            this.RootKey = this.GetKey(src, IsWritable);
            this.ReleaseKeys();
        }
        public Registry(RegistryMode mode, RegistryKey root)
        {
            this._mMode = mode;
            // RegistryKey.ToString gives the full name, such as HKEY_CLASSES_ROOT, which GetKey
            // maps back to its hive. A bare hive resolves to the hive key itself, because no
            // subkeys follow.
            SyncPath src = new SyncPath(root.ToString());
            this.RootKey = this.GetKey(src, this.IsWritable);
            this.ReleaseKeys();
        }
        public Registry(RegistryMode mode, RegistryKey root, string subpath)
        {
            this._mMode = mode;
            SyncPath src1 = new SyncPath(root.ToString());
            SyncPath src2 = new SyncPath(subpath);
            SyncPath src = new SyncPath(src1, src2);
            this.RootKey = this.GetKey(src, this.IsWritable);
            this.ReleaseKeys();
        }
        public Registry(RegistryMode mode, string path)
        {
            this._mMode = mode;
            this.RootKey = this.GetKey(new SyncPath(path), this.IsWritable);
            this.ReleaseKeys();
        }
        public Registry(RegistryMode mode, SyncPath path)
        {
            this._mMode = mode;
            this.RootKey = this.GetKey(path, this.IsWritable);
            this.ReleaseKeys();
        }
        /// <summary>
        /// A null parent, or one without a root key, leaves this instance with no root and the
        /// default mode.
        /// </summary>
        public Registry(Registry parent, string subpath)
        {
            if (parent == null)
                return;

            if (parent.RootKey == null)
                return;

            this._mMode = parent.Mode;
            SyncPath root = new SyncPath(parent.RootKey.ToString());
            // RootKey is null at this point, so this reopens the parent's full path from its hive
            // rather than sharing the parent's key object.
            this.RootKey = this.GetKey(root, this.IsWritable);

            SyncPath src2 = new SyncPath(subpath);
            // Now RootKey is set, so the subpath is opened relative to it; the setter closes the
            // first key. Example: parent "HKEY_CLASSES_ROOT" with subpath ".txt" ends rooted at
            // HKEY_CLASSES_ROOT\.txt.
            this.RootKey = this.GetKey(src2, this.IsWritable);
            this.ReleaseKeys();
        }
        public Registry(Registry parent, SyncPath path)
        {
            if (parent == null)
                return;

            if (parent.RootKey == null)
                return;

            this._mMode = parent.Mode;
            SyncPath root = new SyncPath(parent.RootKey.ToString());
            this.RootKey = this.GetKey(root, this.IsWritable);

            this.RootKey = this.GetKey(path, this.IsWritable);
            this.ReleaseKeys();
        }
        #endregion
        #region METHODS
        /// <summary>
        /// Runs after the base class has disposed the cached keys, then closes the root, which
        /// CacheKey never adds to the list.
        /// </summary>
        protected override void Clear()
        {
            base.Clear();
            if (this._mRootKey != null)
            {
                this._mRootKey.Close();
                this._mRootKey = null;
            }
        }
        /// <summary>
        /// Parks an opened key so ReleaseKeys can close it later. Null results and the root key
        /// itself are never parked.
        /// </summary>
        void CacheKey(RegistryKey key)
        {
            if (key == this._mRootKey)
                return;

            if (key == null)
                return;

            this.ThingsToDispose.Add(key);
        }
        /// <summary>
        /// Closes every key opened by the last walk. Any key returned from GetValueKey or GetKey
        /// stops being usable once another walk, or this call, runs.
        /// </summary>
        void ReleaseKeys()
        {
            foreach (IDisposable disp in this.ThingsToDispose)
                disp.Dispose();

            this.ThingsToDispose.Clear();
        }

        /// <summary>
        /// Builds a writable store at CurrentUser/Software/{Company}/{regroot}, creating the keys
        /// if needed.
        /// </summary>
        public static Registry CreateApplicationRegistry(string regroot)
        {
            SyncPath lpath = new SyncPath();
            lpath.Add("CurrentUser");
            lpath.Add("Software");
            lpath.Add(GlobalVariables.Company);
            lpath.Add(regroot);
            return new Registry(RegistryMode.Writable, lpath);
        }

        /// <summary>
        /// Deletes every value directly under the root key; subkeys and their contents stay.
        /// </summary>
        public void ClearValues()
        {
            this.ReleaseKeys();

            // get all value names
            foreach (string vnam in this._mRootKey.GetValueNames())
            {
                this._mRootKey.DeleteValue(vnam);
            }
        }
        /// <summary>
        /// Scans the root's subkey names with EqualsIgnoreCase. A missing root yields no names, so
        /// the result is false.
        /// </summary>
        public bool ContainsFolder(string name)
        {
            foreach (string fold in this.GetFolders())
            {
                if (fold.EqualsIgnoreCase(name))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes each subkey of the root together with everything below it; the root's own values
        /// stay.
        /// </summary>
        public void DeleteFolders()
        {
            this.ReleaseKeys();
            foreach (string f in this._mRootKey.GetSubKeyNames())
            {
                this._mRootKey.DeleteSubKeyTree(f);
            }
        }
        /// <summary>
        /// Walks with write access but never creates keys, so a missing intermediate key ends the
        /// call quietly.
        /// </summary>
        protected void DeleteValueKey(SyncPath spath)
        {
            this.ReleaseKeys();
            string src = spath[0];

            int i;
            RegistryKey mKey = this._mRootKey;
            for (i = 0; i < spath.Count - 1; i++)
            {
                string s = (string)spath[i];
                RegistryKey key = mKey;
                mKey = mKey.OpenSubKey(s, true);
                this.CacheKey(mKey);
                if (mKey == null)
                    break;
            }
            if (mKey == null)
                return;

            string nam = spath[spath.Count - 1];

            // Checking the name list first avoids RegistryKey.DeleteValue(string), which throws
            // when the value does not exist.
            foreach (string f in mKey.GetValueNames())
            {
                if (f == nam)
                {
                    mKey.DeleteValue(nam);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns an empty array instead of failing when no root key was opened.
        /// </summary>
        public string[] GetFolders()
        {
            if (this.RootKey == null)
                return new string[0];

            return this.RootKey.GetSubKeyNames();
        }
        public string[] GetValueNames()
        {
            return this.RootKey.GetValueNames();
        }
        /// <summary>
        /// Clears values first, then subkeys, then closes the keys cached along the way, leaving
        /// the root key empty but still open.
        /// </summary>
        public void Reset()
        {
            this.ClearValues();
            this.DeleteFolders();
            this.ReleaseKeys();
        }

        /// <summary>
        /// The extension is given without its dot; a ".ext" subkey under ClassesRoot counts as
        /// registered.
        /// </summary>
        public static bool IsRegisteredExtension(string extention)
        {
            using (Registry clreg = new Registry(RegistryMode.ReadOnly, Microsoft.Win32.Registry.ClassesRoot))
            {
                if (clreg.ContainsFolder("." + extention))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the executable file name case-insensitively against a fixed table of display
        /// titles. Unmatched names are looked up as the default value of a subkey named after the
        /// executable under ClassesRoot/AppID; if that is absent, the input is returned unchanged.
        /// </summary>
        public static string GetApplicationName(string exe)
        {
            if (exe.EqualsIgnoreCase("xpsrchvw.exe"))
                return "XPS Viewer";

            if (exe.EqualsIgnoreCase("iexplore.exe"))
                return "Internet Explorer";
            if (exe.EqualsIgnoreCase("winword.exe"))
                return "Microsoft Word";
            if (exe.EqualsIgnoreCase("excel.exe"))
                return "Microsoft Excel";
            if (exe.EqualsIgnoreCase("notepad.exe"))
                return "Notepad";
            if (exe.EqualsIgnoreCase("notepad2.exe"))
                return "Notepad 2";
            if (exe.EqualsIgnoreCase("wordpad.exe"))
                return "Wordpad";
            if (exe.EqualsIgnoreCase("presentationhost.exe"))
                return "Internet Explorer XAML Viewer";

            if (exe.EqualsIgnoreCase("NorreVelXamlHelpStudio.exe"))
                return "Northgate 1-2-3-XamlHelp";
            if (exe.EqualsIgnoreCase("NorreVelSurveyStudio.exe"))
                return "Northgate 1-2-3-Survey";
            if (exe.EqualsIgnoreCase("NorreVelQuizStudio.exe"))
                return "Northgate 1-2-3-Quiz";
            if (exe.EqualsIgnoreCase("NorreVelBallotStudio.exe"))
                return "Northgate 1-2-3-Ballot";
            if (exe.EqualsIgnoreCase("NorreVelTwister.exe"))
                return "Northgate Twister";

            using (Registry ofreg = new Registry(RegistryMode.ReadOnly, "ClassesRoot/AppID"))
            {
                string apppath = ofreg.GetDefaultString(exe, null);
                if (apppath != null)
                    return apppath;
            }

            return exe;
        }

        /// <summary>
        /// Except for the special-cased viewer, which is built from the system folder, the path
        /// comes from the default value of the executable's App Paths key. When that key is
        /// missing, the read-only store has no root and the value read is null.
        /// </summary>
        public static IUrl GetApplicationPath(string exeName)
        {
            if ((exeName == "XPSViewer") || (exeName == "xpsrchvw.exe"))
            {
                IUrl rxps = new Url(System.Environment.SpecialFolder.System).AddFile("xpsrchvw.exe");
                return rxps;
            }

            // The leading backslash splits into an empty first element, which GetKey skips before
            // reading the hive name.
            string path = "\\LocalMachine\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\{0}".Fmt(exeName);
            using (Registry areg = new Registry(RegistryMode.ReadOnly, path))
            {
                string xpp = areg.GetDefaultString("", null);
                return new Url(xpp);
            }
        }

        /// <summary>
        /// Collects programs that can open the file. The sources, in order, are the extension's
        /// OpenWithList, its file type's open command, any "edit" verbs of that type, extra
        /// programs for XPS and HTML extensions, and a text editor for non-binary files. Entries go
        /// in through AddUniqueOnName. Folders and slash-ending URLs give an empty list.
        /// </summary>
        public static IUrlList GetOpenWithList(IUrl url)
        {
            IUrlList lst = new IUrlList();

            if (url.EndsWithSlashLike || url.DoesFolderExist())
                return lst;

            using (Registry clreg = new Registry(RegistryMode.ReadOnly, Microsoft.Win32.Registry.ClassesRoot))
            {
                // Registry extension keys include the dot, so for an extension of "txt" the key
                // looked up is ".txt".
                string folder = "." + url.Extension;
                if (clreg.ContainsFolder(folder))
                {
                    using (Registry ofreg = new Registry(clreg, folder))
                    {
                        if (ofreg.ContainsFolder("OpenWithList"))
                        {
                            Registry owlreg = new Registry(ofreg, "OpenWithList");

                            // The OpenWithList subkeys are named after executables; each is
                            // resolved to a path through App Paths and skipped if that gives an
                            // empty URL.
                            foreach (string ext in owlreg.GetFolders())
                            {
                                if (ext.EndsWithIgnoreCase(".exe"))
                                {
                                    IUrl exepath = GetApplicationPath(ext);

                                    if (!exepath.IsEmpty)
                                    {
                                        Url oexepath = exepath.ToUrl();
                                        oexepath.Title = Registry.GetApplicationName(ext);
                                        lst.AddUniqueOnName(oexepath);
                                    }
                                }
                            }
                        }
                    }
                    // The default value of the extension key names the file type, whose
                    // shell/open/command holds the launch command.
                    string filetype = clreg.GetDefaultString(folder, null);

                    if (filetype != null)
                    {
                        string opencmd;
                        using (Registry tyreg = new Registry(clreg, filetype + "/shell"))
                        {
                            opencmd = tyreg.GetDefaultString("open/command", null);
                            // Commands that mention "msohtmed.exe" or the library's own assembly
                            // name are left out of the list.
                            if (!opencmd.IsNull() && !opencmd.ContainsIgnoreCase("msohtmed.exe")
                                                  && !opencmd.ContainsIgnoreCase("BELRIDOR.AppLibrary"))
                            {
                                // A quoted command keeps only the text inside the first pair of
                                // quotes. Example: "\"C:\Apps\ed.exe\" \"%1\"" becomes
                                // C:\Apps\ed.exe.
                                if (opencmd.StartsWith("\""))
                                {
                                    opencmd = opencmd.Substring(1);
                                    int idx = opencmd.IndexOf('"');
                                    if (idx > 0)
                                    {
                                        opencmd = opencmd.Substring(0, idx);
                                    }
                                }

                                // For unquoted commands, argument placeholders are stripped
                                // instead. Example: "notepad.exe %1" becomes "notepad.exe".
                                // Commands that go through rundll32.exe are skipped.
                                if (!opencmd.Contains("rundll32.exe"))
                                {
                                    opencmd = opencmd.Replace("\"%L\"", "");
                                    opencmd = opencmd.Replace("%1", "");
                                    opencmd = opencmd.Replace("%*", "");
                                    opencmd = opencmd.Replace("\"\"", "");
                                    opencmd = opencmd.Trim();
                                    Url xo = new Url(opencmd);
                                    // Leaves out the running executable, so the list never offers
                                    // the current program.
                                    if (xo.Name != Url.ExecutablePath.Name)
                                    {
                                        xo.Title = Registry.GetApplicationName(xo.Name);
                                        lst.AddUniqueOnName(xo);
                                    }
                                }
                            }

                            // Repeats the open-command handling for every verb whose name starts
                            // with "edit", but without the filter on the library's own name.
                            foreach (string fol in tyreg.GetFolders())
                            {
                                if (fol.StartsWithIgnoreCase("edit"))
                                {
                                    string path = "{0}/command".Fmt(fol);
                                    opencmd = tyreg.GetDefaultString(path, null);
                                    if (!opencmd.IsNull() && !opencmd.ContainsIgnoreCase("msohtmed.exe"))
                                    {
                                        if (opencmd.StartsWith("\""))
                                        {
                                            opencmd = opencmd.Substring(1);
                                            int idx = opencmd.IndexOf('"');
                                            if (idx > 0)
                                            {
                                                opencmd = opencmd.Substring(0, idx);
                                            }
                                        }

                                        if (!opencmd.Contains("rundll32.exe"))
                                        {
                                            opencmd = opencmd.Replace("\"%L\"", "");
                                            opencmd = opencmd.Replace("%1", "");
                                            opencmd = opencmd.Replace("%*", "");
                                            opencmd = opencmd.Replace("\"\"", "");
                                            opencmd = opencmd.Trim();
                                            Url xo = new Url(opencmd);
                                            if (xo.Name != Url.ExecutablePath.Name)
                                            {
                                                xo.Title = Registry.GetApplicationName(xo.Name);
                                                lst.AddUniqueOnName(xo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Adds two viewers for XPS files and three browsers for HTML files, each only if its
            // resolved path exists on disk.
            if (url.HasExtensionIn(FileExtensions.Xps.Extensions))
            {
                Url exepath = (Url)GetApplicationPath("iexplore.exe");
                if (exepath.DoesFileExist())
                {
                    exepath.Title = "Internet Explorer";
                    lst.AddUniqueOnName(exepath);
                }

                exepath = (Url)GetApplicationPath("XPSViewer");
                if (exepath.DoesFileExist())
                {
                    exepath.Title = "XPS Viewer";
                    lst.AddUniqueOnName(exepath);
                }
            }
            if (url.HasExtensionIn(FileExtensions.Html.Extensions))
            {
                Url exepath = (Url)GetApplicationPath("firefox.exe");
                if (exepath.DoesFileExist())
                {
                    exepath.Title = "Firefox";
                    lst.AddUniqueOnName(exepath);
                }

                exepath = (Url)GetApplicationPath("googlechrome.exe");
                if (exepath.DoesFileExist())
                {
                    exepath.Title = "Google Chrome";
                    lst.AddUniqueOnName(exepath);
                }

                exepath = (Url)GetApplicationPath("opera.exe");
                if (exepath.DoesFileExist())
                {
                    exepath.Title = "Opera";
                    lst.AddUniqueOnName(exepath);
                }
            }

            // Any file not classed as binary gets a plain-text editor, named by bare file name
            // rather than a full path.
            if (!url.HasExtensionIn(FileExtensions.Binary.Extensions))
            {
                Url npath = new Url("notepad.exe");
                npath.Title = "Notepad";
                lst.AddUniqueOnName(npath);
            }

            return lst;
        }
        /// <summary>
        /// A DWORD of 0 gives false and any positive DWORD gives true. A negative DWORD, such as
        /// -1, gives the default. String values are parsed by Value.GetBoolValue, and other kinds
        /// fall back to the default.
        /// </summary>
        public bool GetBool(string syncsrc, bool defaultValue)
        {
            SyncPath spath = new SyncPath(syncsrc);

            RegistryKey valuekey = GetValueKey(spath, false);
            if (valuekey == null)
            {
                return defaultValue;
            }
            string nam = spath.Last;
            // The sentinel appended by GetDefaultString maps to a null value name, which
            // RegistryKey reads as the key's unnamed default value.
            if (nam == "$defvalue$")
                nam = null;

            object val = valuekey.GetValue(nam);
            if (val == null)
            {
                return defaultValue;
            }
            RegistryValueKind ty = valuekey.GetValueKind(nam);
            if (ty == RegistryValueKind.DWord)
            {
                int i = (int)val;
                if (i == 0)
                {
                    return false;
                }
                if (i > 0)
                {
                    return true;
                }
                return defaultValue;
            }
            else if (ty == RegistryValueKind.String)
            {
                string str = val.ToString();
                return Value.GetBoolValue(str, defaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// A DWORD is widened from its boxed int, so -1 reads as -1.0. Strings go through
        /// Value.GetDoubleValue, and any other kind, including QWORD, returns the default.
        /// </summary>
        public double GetDouble(string syncsrc, double defaultValue)
        {
            SyncPath spath = new SyncPath(syncsrc);

            RegistryKey valuekey = this.GetValueKey(spath, false);
            if (valuekey == null)
            {
                return defaultValue;
            }
            string nam = spath.Last;
            if (nam == "$defvalue$")
                nam = null;

            object obj = valuekey.GetValue(nam);
            if (obj == null)
            {
                return defaultValue;
            }
            RegistryValueKind ty = valuekey.GetValueKind(nam);
            if (ty == RegistryValueKind.DWord)
            {
                double d = (int)obj;
                return d;
            }
            else if (ty == RegistryValueKind.String)
            {
                string str = obj.ToString();
                return Value.GetDoubleValue(str, defaultValue);
            }
            return defaultValue;
        }

        public float GetFloat(string syncsrc, float defaultValue)
        {
            return (float)GetDouble(syncsrc, defaultValue);
        }

        /// <summary>
        /// Truncates whatever GetDouble returns; a stored "3.7" reads as 3.
        /// </summary>
        public int GetInt(string syncsrc, int defaultValue)
        {
            return (int)GetDouble(syncsrc, defaultValue);
        }

        /// <summary>
        /// Strings are parsed by Value.GetLongValue and DWORDs are widened. A QWORD value falls
        /// through to the default.
        /// </summary>
        public long GetLong(string syncsrc, long defaultValue)
        {
            SyncPath spath = new SyncPath(syncsrc);

            RegistryKey valuekey = GetValueKey(spath, false);
            if (valuekey == null)
            {
                return defaultValue;
            }
            string nam = spath.Last;
            if (nam == "$defvalue$")
                nam = null;

            object obj = valuekey.GetValue(nam);

            if (obj == null)
            {
                return defaultValue;
            }     

            RegistryValueKind ty = valuekey.GetValueKind(nam);

            if (ty == RegistryValueKind.String)
            {
                string str = obj.ToString();
                return Value.GetLongValue(str, defaultValue);
            }

            if (ty == RegistryValueKind.DWord)
            {
                long l = (int)obj;
                return l;
            }

            return defaultValue;
        }
        public DateTime GetDateTime(string syncsrc, DateTime defaultValue)
        {
            string dtstr = GetString(syncsrc, null);
            if (dtstr == null)
                return defaultValue;
            return Value.GetDateTimeValue(dtstr, defaultValue);
        }
        /// <summary>
        /// DateTime.MinValue marks "not found", so a stored value that parses to MinValue also
        /// yields the nullable default.
        /// </summary>
        public DateTime? GetDateTime(string syncsrc, DateTime? defaultValue)
        {
            DateTime dt = GetDateTime(syncsrc, DateTime.MinValue);
            if (dt == DateTime.MinValue)
                return defaultValue;
            return dt;
        }
        /// <summary>
        /// The enum type comes from defaultValue, so it must be a boxed enum. Unparsable text
        /// returns the default, and a null default also returns null because the GetType failure is
        /// caught.
        /// </summary>
        public object GetEnum(string syncsrc, object defaultValue)
        {
            string dtstr = GetString(syncsrc, null);
            if (dtstr == null)
                return defaultValue;
            
            try
            {
                object o = Enum.Parse(defaultValue.GetType(), dtstr);
                return o;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        public T GetEnumValue<T>(string syncsrc, T defaultValue)
            where T : struct 
        {
            string dtstr = GetString(syncsrc, null);
            if (dtstr == null)
                return defaultValue;

            try
            {
                // Enum.Parse accepts a member name or its number as text. A T that is not an enum
                // makes it throw, which returns the default.
                object o = Enum.Parse(typeof(T), dtstr);
                return (T)o;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// Resolves relative to RootKey when one is set. During construction RootKey is still null,
        /// so the path must start with a hive name.
        /// </summary>
        protected RegistryKey GetKey(SyncPath spath, bool writable)
        {
            return GetKey(RootKey, spath, writable);

        }
        /// <summary>
        /// Returns the key at the end of the path, or null when a read-only walk meets a missing
        /// subkey. Every key opened on the way, including the one returned, is cached for
        /// ReleaseKeys.
        /// </summary>
        protected RegistryKey GetKey(RegistryKey rootKey, SyncPath spath, bool writable)
        {
            string s = spath[0];

            int i = 0;
            // Skips one empty leading element, as produced by a path such as "\LocalMachine\...".
            if (s == "")
            {
                s = spath[1];
                i++;
            }

            // Both the short form and the full HKEY_ name of each hive are accepted; any other
            // first element throws ArgumentException.
            if (rootKey == null)
            {
                if ((s == "CurrentUser") || (s == "HKEY_CURRENT_USER"))
                    rootKey = Microsoft.Win32.Registry.CurrentUser;
                else if ((s == "LocalMachine") || (s == "HKEY_LOCAL_MACHINE"))
                    rootKey = Microsoft.Win32.Registry.LocalMachine;
                else if ((s == "Users") || (s == "HKEY_USERS"))
                    rootKey = Microsoft.Win32.Registry.Users;
                else if ((s == "CurrentConfig") || (s == "HKEY_CURRENT_CONFIG"))
                    rootKey = Microsoft.Win32.Registry.CurrentConfig;
                else if ((s == "DynData") || (s == "HKEY_DYN_DATA"))
                    rootKey = Microsoft.Win32.Registry.DynData;
                else if ((s == "ClassesRoot") || (s == "HKEY_CLASSES_ROOT"))
                    rootKey = Microsoft.Win32.Registry.ClassesRoot;
                else
                    throw new ArgumentException();
                i++;
            }

            RegistryKey mKey = rootKey;
            for (int idx = i; idx < spath.Count; idx++)
            {
                string subKeyName = spath[idx];
                RegistryKey key = mKey;

                mKey = mKey.OpenSubKey(subKeyName, writable);
                this.CacheKey(mKey);
                if (mKey == null)
                {
                    // A read-only walk stops with a null result. A writable walk creates the
                    // missing subkey under the last key that opened and continues.
                    if (!writable)
                        break;

                    mKey = key.CreateSubKey(subKeyName);
                    this.CacheKey(mKey);
                }
            }

            return mKey;
        }
        /// <summary>
        /// Appends the sentinel name, so the unnamed default value of the key at syncsrc is read.
        /// </summary>
        public string GetDefaultString(string syncsrc, string defaultValue)
        {
            return GetString(syncsrc + "\\$defvalue$", defaultValue);
        }
        public string GetString(string syncsrc, string defaultValue = null)
        {
            SyncPath spath = new SyncPath(syncsrc);
            return GetString(spath, defaultValue);
        }
        /// <summary>
        /// Any value kind is turned into text with ToString. Text that IsNull reports, like a
        /// missing value, returns the default.
        /// </summary>
        public string GetString(SyncPath spath, string defaultValue)
        {
            RegistryKey valuekey = GetValueKey(spath, false);
            if (valuekey == null)
            {
                return defaultValue;
            }

            string nam = spath.Last;
            if (nam == "$defvalue$")
                nam = null;

            object obj = valuekey.GetValue(nam);
            if (obj == null)
            {
                return defaultValue;
            }
            
            string str = obj.ToString();

            if (str.IsNull())
            {
                return defaultValue;
            }
            return str;
        }
        public StringList GetStringList(SyncPath spath)
        {
            StringList lst = new StringList(GetStringArray(spath));
            return lst;
        }
        public StringList GetStringList(string name)
        {
            SyncPath spath = new SyncPath(name);
            return this.GetStringList(spath);
        }
        /// <summary>
        /// Missing keys or values give an empty array. A plain string becomes a one-element array,
        /// and a multi-string is returned as stored.
        /// </summary>
        public string[] GetStringArray(SyncPath spath)
        {
            RegistryKey valuekey = GetValueKey(spath, false);
            if (valuekey == null)
            {
                return new string[0];
            }
            string nam = spath.Last;
            if (nam == "$defvalue$")
                nam = null;

            object obj = valuekey.GetValue(nam);
            if (obj == null)
            {
                return new string[]{};
            }
            RegistryValueKind ty = valuekey.GetValueKind(nam);
            if (ty == RegistryValueKind.String)
            {
                string str = (string)obj;
                return new string[] { str };
            }

            if (ty == RegistryValueKind.MultiString)
            {
                return (string[])obj;
            }

            // Value kinds other than string and multi-string, such as DWORD or binary, throw here
            // instead of being converted.
            throw new NotImplementedException();
        }
        /// <summary>
        /// Wraps the stored text in a new Url; the default is returned only when no string value is
        /// found.
        /// </summary>
        public IUrl GetUrl(string syncsrc, IUrl defaultUrl)
        {
            string dtstr = GetString(syncsrc, null);
            if (dtstr == null)
                return defaultUrl;
            SyncPath spath = new SyncPath(syncsrc);
            return new Url(dtstr);
        }

        /// <summary>
        /// Walks all path elements but the last from RootKey and returns the key that should hold
        /// the value named by the last element. Example: "Window/Width" opens subkey Window; a
        /// one-element path returns RootKey itself.
        /// </summary>
        protected RegistryKey GetValueKey(SyncPath spath, bool writable)
        {
            // Closes the key returned by the previous call, so a caller must finish with that key
            // before reading or writing again.
            this.ReleaseKeys();

            if (this.RootKey == null)
                return null;

            string src = spath[0];

            int i;
            RegistryKey mKey = this.RootKey;
            for (i = 0; i < spath.Count - 1; i++)
            {
                string s = (string)spath[i];
                RegistryKey key = mKey;
                mKey = mKey.OpenSubKey(s, writable);
                this.CacheKey(mKey);
                if (mKey == null)
                {
                    // Readers stop at the first missing key and get null, which they turn into
                    // their defaults; writers create the key instead.
                    if (!writable)
                        break;

                    mKey = key.CreateSubKey(s);
                    this.CacheKey(mKey);
                }
            }
            return mKey;
        }
        /// <summary>
        /// Writes the file type as the default value of ClassesRoot\.ext and the icon path as the
        /// default value of {filetype}\DefaultIcon. Both keys are created if absent, which needs
        /// write access to ClassesRoot.
        /// </summary>
        public static void RegisterFileExtensionIcon(string ext, string filetype, IUrl icourl)
        {
            string iconpath = icourl.ToFileSystemPath();
            string extensionKeyName = "." + ext;
            string iconkey = string.Format(@"{0}\DefaultIcon", filetype);

            using (RegistryKey extensionKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(extensionKeyName))
            {
                extensionKey.SetValue(null, filetype);
            }

            using (RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(iconkey))
            {
                key.SetValue(null, iconpath);
            }
        }
        /// <summary>
        /// Sets the open command under ClassesRoot\{filetype}\shell\open\command to the quoted
        /// program path followed by the quoted "%L" placeholder.
        /// </summary>
        public static void RegisterFileExtensionOpenHandler(IUrl lpath, string ext, string filetype)
        {
            string Fmt = string.Format(@"{0}\shell\open\command", filetype);
            using (RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(Fmt))
            {
                // We use %L in case the file name is "escaped";
                // for example, if it contains whitespace; applications are
                // expected to handle this
                string cmd = "\"" + lpath.ToFileSystemPath() + "\" \"%L\"";
                key.SetValue(null, cmd);
            }
        }
        #endregion
    }
}
