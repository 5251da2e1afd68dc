/*
 * Builds an install folder under the temp directory holding an old program file and an obsolete
 * subfolder, packs a newer version into a zip, and describes the upgrade in an installer file that
 * is saved and then loaded back. The test then carries out the upgrade in order: extract the zip
 * into a uniquely named folder beside the target, empty the target, copy the extracted tree in,
 * and delete both the temporary folder and the zip. The assertions check that the new files
 * replaced the old ones, that the obsolete folder is gone, and that nothing temporary is left
 * behind.
 */
using System;
using System.IO;
using BELRIDOR.FoundationLibrary;
using Xunit;

namespace BELRIDOR.Tests
{
    public class ProgramsTests
    {
        // The Installer's zip upgrade (App.Installer, InstallerEditor.OnOpened): the .bssinstall the Doc Viewer's
        // Check for Updates writes is read back, the new version is unzipped, the old one emptied and replaced.
        [Fact]
        public void InstallerAppliesZipUpgradeDescribedByBssinstall()
        {
            // A random folder name keeps separate runs apart, and every file the test makes lives
            // under this root so the final Directory.Delete removes it all.
            IUrl root = new Url(Path.Combine(Path.GetTempPath(), "belridor-tests", Path.GetRandomFileName()), true);
            IUrl target = root.AddFolder("Doc Viewer");
            FileSystem.Default.WriteUrl("old", target.AddFile("App.HelpBrowser.exe"));
            // This nested file is not in the zip, so its absence afterwards shows that emptying
            // removed whole folders and that the copy did not just overwrite files.
            FileSystem.Default.WriteUrl("old", target.AddFolder("obsolete").AddFile("gone.dll"));
            IUrl package = root.AddFile("DocViewer_1.1", "zip");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("App.HelpBrowser.exe", "new");
                // The slash in the entry name makes extraction create a Help subfolder, which is
                // read back at the end.
                zip.AddEntry("Help/_XamlHelp.xamlhelpz", "help");
                zip.Save(package.ToFileSystemPath());
            }
            IUrl bssinstall = root.AddFile("Upgrade", InstallerFile.Extension);
            new InstallerFile
            {
                Application = "Doc Viewer",
                SourceApplication = package,
                SourceVersion = "1.1",
                TargetProductCode = "{B9E093E3-8872-4AE9-A4FC-740C3C67460B}",
                TargetApplication = target.AddFile("App.HelpBrowser.exe"),
            }.Save(bssinstall);

            // Loading into a fresh object means the upgrade steps below use only what survived
            // Save.
            var file = new InstallerFile();
            file.Load(bssinstall);
            IUrl targetFolder = file.TargetApplication.ToFolder();
            Assert.Equal(new Guid("B9E093E3-8872-4AE9-A4FC-740C3C67460B"), new Guid(file.TargetProductCode));
            Assert.True(file.SourceApplication.HasExtensionIn(FileExtensions.Zip.Extensions));
            // The zip is extracted beside the target, under a unique name built from "~" and the
            // application name, before anything is emptied, so a failed extraction leaves the old
            // version in place.
            IUrl temporary = FileSystem.Default.GenerateUniqueUrl(targetFolder.ToNameKeepingExtension("~" + file.Application));
            FileSystem.Default.ExtractZip(file.SourceApplication, temporary);
            FileSystem.Default.EmptyFolder(targetFolder, false);
            FileSystem.Default.CopyFolderContents(FileCopy.Destination, temporary, targetFolder, FileTreeOperation.Recurse, FolderCopy.IncludeHidden, ReadOnlyAction.Clear, PostCopyAction.None);
            FileSystem.Default.DeleteFolder(temporary, true);
            FileSystem.Default.DeleteFile(file.SourceApplication, true);

            Assert.Equal("new", FileSystem.Default.ReadString(target.AddFile("App.HelpBrowser.exe")));
            Assert.Equal("help", FileSystem.Default.ReadString(target.AddFolder("Help").AddFile("_XamlHelp.xamlhelpz")));
            Assert.False(target.AddFolder("obsolete").DoesFolderExist());
            Assert.False(temporary.DoesFolderExist());
            Assert.False(package.DoesFileExist());
            Directory.Delete(root.ToFileSystemPath(), true);
        }
    }
}
