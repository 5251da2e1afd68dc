/*
 * Upgrades an installed application or add-in from an installer document and logs each step to a
 * text pane. When a document opens, InstallerEditor reads the source and target paths and
 * versions. It then waits until every .exe and .dll in the target folder can be opened
 * exclusively, and either unpacks a zip over that folder or runs msiexec on an msi. Afterwards it
 * compares the target file's version with the source version, offers to launch an upgraded exe and
 * shuts the application down. InstallerMdiEditor is the tabbed host that limits the open dialog to
 * installer files and creates an InstallerEditor for them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Windows;
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace App.Installer
{
    public class InstallerEditor : Editor
    {
        /// <summary>
        /// The output pane is created in CreateContentControl, and all progress lines and process
        /// messages are written to it.
        /// </summary>
        protected OutputTextBox Messages;

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        protected override void InitializeComponent1()
        {
            EnableHeader = false;
            EnableHeaderWhenTab = false;
            HeaderTitle = "Installer";

            base.InitializeComponent1();
        }

        protected override UIElement CreateContentControl()
        {
            Messages = new OutputTextBox();
            return Messages;
        }

        /// <summary>
        /// CreateXmlFile returns an InstallerFile, so for documents loaded by this editor this cast
        /// succeeds and is not null.
        /// </summary>
        public InstallerFile InstallerFile { get { return XmlFile as InstallerFile; } }

        protected override void OpenFile1(IUrl url)
        {
            base.OpenFile1(url);
        }

        protected override XmlFile CreateXmlFile(IUrl url)
        {
            return new InstallerFile();
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            string application = InstallerFile.Application;
            IUrl sourceApplication = InstallerFile.SourceApplication;
            string sourceVersion = InstallerFile.SourceVersion;
            IUrl targetApplication = InstallerFile.TargetApplication;
            string targetVersion = InstallerFile.TargetVersion;
            // new Guid throws FormatException when the string is not in GUID format, which stops
            // the upgrade before any file is touched.
            Guid targetProductCode = new Guid(InstallerFile.TargetProductCode);
            IUrl targetFolder = targetApplication.ToFolder();
            bool isRunning = false;
            string applicationType = "application";

            // The extension is lowercased only for this check, and the result changes only the
            // wording of the status line below.
            if (targetApplication.Extension.ToLower() == "dll")
            {
                applicationType = "add-in";
            }

            Messages.LogLine("Checking status of {0} {1}".Fmt(applicationType, targetApplication.ToFileSystemPath()).Ellipses());

            // Ten steps of 200 ms give about two seconds of delay, with WaitForRender between
            // steps so the window repaints instead of freezing.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(200);
                this.WaitForRender();
            }

            // For example, application X with source version 2.1 logs to the user's application
            // data folder under X/UpgradeLog2.1.txt, and only the msi branch passes this path on.
            IUrl logFile = Url.UserApplicationDataPath.AddFolder(application).AddFile("UpgradeLog{0}.txt".Fmt(sourceVersion));
            FileSystem.Default.CreateFolder(logFile.ToFolder());

            // The file list is taken once, so files added to the folder while waiting are not
            // checked.
            IEnumerable<IUrl> files = FileSystem.Default.EnumerateFiles(targetFolder, "*.exe;*.dll");

            // Repeats until a full pass finds every file openable: each pass starts with isRunning
            // set to true, and the first file that fails clears it.
            while (!isRunning)
            {
                isRunning = true;
                
                foreach (IUrl file in files)
                {
                    try
                    {
                        // An exclusive read-write open fails while another process has the file
                        // open, which is how a running executable or loaded dll is detected; the
                        // stream is closed at once.
                        Stream stream = new FileStream(file.ToFileSystemPath(), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                        stream.Dispose();
                    }
                    catch (Exception)
                    {
                        Messages.LogLine("{0} is not writable!".Fmt(file.ToFileSystemPath()));
                        isRunning = false;
                        // Stops at the first locked file, so the user is asked once per pass and
                        // the next pass starts again from the first file.
                        break;
                    }
                }

                if (!isRunning)
                {
                    UM.Format("Can't install since {0} is still running.\nPlease exit {0} and click 'OK'".Fmt(application));
                    // OK repeats the whole check; Cancel shuts the application down before any
                    // file is changed.
                    bool keepGoing = UM.ConfirmOKCancel();

                    if (!keepGoing)
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                }
            }

            // The source extension picks the install method, and any extension other than zip or
            // msi throws NotSupportedException.
            if (sourceApplication.HasExtensionIn(FileExtensions.Zip.Extensions))
            {
                // Unpacks into a temporary folder named with ~ plus the application name, made
                // unique if it already exists, so the old version is deleted only after the
                // archive has been extracted.
                IUrl temporaryDirectory = targetFolder.ToNameKeepingExtension("~" + application);
                temporaryDirectory = FileSystem.Default.GenerateUniqueUrl(temporaryDirectory);

                Messages.LogLine("Unzipping new version of {0}".Fmt(application).Ellipses());
                FileSystem.Default.ExtractZip(sourceApplication, temporaryDirectory);

                Messages.LogLine("Deleting old version of {0}".Fmt(application).Ellipses());
                FileSystem.Default.EmptyFolder(targetFolder, false);

                Messages.LogLine("Installing new version of {0}".Fmt(application).Ellipses());
                // Copies recursively, including hidden files, and clears read-only flags so a
                // later upgrade can open the files for writing.
                FileSystem.Default.CopyFolderContents(FileCopy.Destination, temporaryDirectory, targetFolder, FileTreeOperation.Recurse, FolderCopy.IncludeHidden, ReadOnlyAction.Clear, PostCopyAction.None);

                Messages.LogLine("Removing temp files".Ellipses());
                FileSystem.Default.DeleteFolder(temporaryDirectory, true);
                // The zip is deleted only here, after the copy; an exception earlier in this
                // branch leaves it in place.
                FileSystem.Default.DeleteFile(sourceApplication, true);
            }
            else if (sourceApplication.HasExtensionIn("msi"))
            {
                Messages.LogLine("Installing newer version of {0}".Fmt(application).Ellipses());
                Messages.LogLine("Log = {0}.".Fmt(logFile.ToFileSystemPath().Quote()));
                
                ProcessStartInfo process = new ProcessStartInfo();
                process.FileName = "msiexec.exe";
                // /i installs the package, /L writes msiexec's log to the path logged above, and
                // /qb shows only a basic progress UI.
                process.Arguments = "/i {0} /L {1} /qb".Fmt(sourceApplication.ToFileSystemPath().Quote(), logFile.ToFileSystemPath().Quote());
                process.RedirectStandardOutput = true;
                process.UseShellExecute = false;
                process.WindowStyle = ProcessWindowStyle.Normal;
                process.CreateNoWindow = false;

                int exitCode;

                using (Process installer = new Process())
                {
                    // Output lines go to the pane unchanged, and error lines get an Error: prefix.
                    installer.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);
                    installer.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
                    installer.StartInfo = process;
                    installer.Start();
                    
                    // Polls every 100 ms and renders between polls so the window stays responsive
                    // while msiexec runs.
                    while (!installer.HasExited)
                    {
                        Thread.Sleep(100);
                        this.WaitForRender();
                    }

                    exitCode = installer.ExitCode;
                }

                Thread.Sleep(1000);

                if (exitCode == 0 || exitCode == 3010 || exitCode == 1641) // 3010, 1641: installed, a restart is needed
                {
                    // On any other exit code the msi is kept and only the code is logged, and the
                    // version check below still runs.
                    FileSystem.Default.DeleteFile(sourceApplication, true);
                }
                else
                {
                    Messages.LogLine("Installer exited with code {0}.".Fmt(exitCode));
                }
            }
            else throw new NotSupportedException();

            FileVersionInfo info = FileVersionInfo.GetVersionInfo(targetApplication.ToFileSystemPath());

            if (info.FileVersion.ToString() != sourceVersion)
            {
                UM.Format("Ooops, the version number of the upgraded version differs. The version number is {0} but should be {1}.".Fmt(info.FileVersion.ToString(), sourceVersion));
                Messages.LogLine(UM.Message);
                UM.ConfirmOK();
                // On a mismatch the method returns without Shutdown, so the window and its log
                // stay open.
                return;
            }

            // An exe target is offered for launch and a dll target only gets a restart reminder;
            // any other extension gets neither prompt.
            if (targetApplication.Extension == "exe")
            {
                UM.Format("{0} was successfully upgraded.\n\nClick 'OK' to launch it.".Fmt(application));
                // isRunning now holds the user's answer: OK launches the upgraded program and
                // Cancel goes straight to shutdown.
                isRunning = UM.ConfirmOKCancel();

                if (isRunning)
                {
                    Messages.LogLine("Launching upgraded version of {0}".Fmt(application).Ellipses());
                    FileSystem.Default.SendFile(null, targetApplication);
                }
            }

            if (targetApplication.Extension == "dll")
            {
                UM.Format("{0} was successfully upgraded.\n\nYou now need to manually exit and restart the Office application.".Fmt(application));
                UM.ConfirmOK();
            }

            Application.Current.Shutdown();
        }

        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            Messages.LogLine(e.Data);
        }

        void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            Messages.LogLine("Error:" + e.Data);
        }
    }

    public class InstallerMdiEditor : MdiEditor
    {
        public InstallerMdiEditor()
        {
            // Sets up a small window with no toolbar or menus, which is enough for the log pane.
            StartupSize = new Size(793.0, 223.0);
            EnableToolBar = false;
            EnableMenu = false;
            EnableAutoOpenStartPage = false;
            EnableMenuHelp = false;
            EnableMenuFormat = false;
            EnableMenuView = false;
            EnableMenuWindow = false;
            EnableMenuTools = false;
        }

        protected override void InitializeComponent1()
        {
            base.InitializeComponent1();
            this.Title = GlobalVariables.ProgramTitle;
            this.MdiContainerStyle = PaneContainerStyle.Tabbed;
        }

        protected override void InitOpenDialog(CustomOpenFileDialog dlg)
        {
            // The dialog lists installer files first, followed by the entry that AddAll adds.
            dlg.AddExtension(FileExtensions.RalrarexInstaller.Type, FileExtensions.RalrarexInstaller.Extensions);
            dlg.AddAll();
        }

        protected override Editor CreateEditor1(IUrl url)
        {
            // A url with no OpenAs override is matched by its extension, and an OpenAs equal to
            // the installer's default extension also gets an InstallerEditor; anything else falls
            // back to the base choice.
            if (url.OpenAs == null && url.HasExtensionIn(FileExtensions.RalrarexInstaller.Extensions))
            {
                return new InstallerEditor();
            }
            else if (url.OpenAs == FileExtensions.RalrarexInstaller.DefaultExtension)
            {
                return new InstallerEditor();
            }
            else
            {
                return base.CreateEditor1(url);
            }
        }
    }
}
