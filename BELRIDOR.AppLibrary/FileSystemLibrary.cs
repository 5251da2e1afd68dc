/*
 * Registers file-extension icons and open handlers. Register calls the virtual Register1, which
 * subclasses override to name their extension lists; each list is split and handled one extension
 * at a time. An icon comes from the embedded resource EmbeddedFileIcons/<ext>.ico in the
 * subclass's assembly, is copied to a FileIcons folder under the common application data path as
 * <ext>_<version>.ico, and is registered under a program id made of the company short name, a
 * space and the file type. Open handlers point that program id at the executable.
 */
using System.Runtime.Serialization.Json;
using System.Reflection;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Security.Cryptography;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
{
	public abstract class FileIconInstaller : BELRIDOR.FoundationLibrary.Controller
	{
		public FileIconInstaller()
		{
		}

		public void Register()
		{
			Register1(); 
		}

		protected virtual void Register1()
		{
		}

		protected void RegisterFileExtensionIconList(int icoversion, string extensions)
		{
			// The manifest module's file name without its extension forms the embedded resource
			// path.
			var assemblyname = new Url(this.GetType().Assembly.ManifestModule.Name).NameWithoutExtension;
			var extlist = new ExtensionList(extensions);

			foreach (var ext in extlist)
			{
				var url = new Url("embedded:" + assemblyname + "/EmbeddedFileIcons/" + ext + ".ico");
				RegisterFileExtensionIcon(url, icoversion, ext); 
			}
		}

		protected void RegisterFileExtensionOpenHandlerList(string extensions)
		{
			var extlist = new ExtensionList(extensions);

			foreach (var ext in extlist)
			{
				var type = FileExtensions.LookupFileType(ext);  
				var progid = GlobalVariables.CompanyShort + " " + type;

				Registry.RegisterFileExtensionOpenHandler(Url.ExecutablePath, ext, progid); 
			}
		}

		protected void RegisterFileExtensionIconAndOpenHandlerList(int icoversion, string extensions)
		{
			RegisterFileExtensionIconList(icoversion, extensions);
			RegisterFileExtensionOpenHandlerList(extensions);
		}

		protected void RegisterFileExtensionIcon(IUrl srcurl, int icoversion, string ext)
		{
            var type = FileExtensions.LookupFileType(ext);  
			var progid = GlobalVariables.CompanyShort + " " + type;
			var installfolder = Url.CommonApplicationDataPath.AddFolder("FileIcons"); 
			var saveurl = installfolder.AddFile(ext + "_" + icoversion + ".ico"); 

            // ImageLoader gets the icon before the version check, so this mapping is made even
            // when installation is skipped.
            ImageLoader.Default.SetIconForExtension(ext, srcurl); 

			//  If a newer version of the icon is already installed for the extension don't do anything.

			var extinstalled = FileSystem.Default.EnumerateFiles(installfolder, ext + "_*.ico"); 

			foreach (var u in extinstalled)
			{
				// Only a strictly newer installed icon stops the install: with ext_2.ico present,
				// version 1 returns here, while version 2 copies and registers again.
				if (StringList.TryGetInt(StringParseMethod.Underline, u.NameWithoutExtension, 1, -1) > icoversion)
					return;
			}

			//  Otherwise copy it out to the install location and register it. 
			FileSystem.Default.CopyFile(srcurl, saveurl); 
			Registry.RegisterFileExtensionIcon(ext, progid, saveurl); 
		}
	}

	public class HelpBrowserFileIconInstaller : FileIconInstaller
	{
		public HelpBrowserFileIconInstaller() : base()
		{
		}

		protected override void Register1()
		{
			base.Register1();

			var ver = 1; 

			RegisterFileExtensionIconAndOpenHandlerList(ver, FileExtensions.XamlCompressedHelp.Extensions); 
			RegisterFileExtensionIconAndOpenHandlerList(ver, FileExtensions.XamlHelp.Extensions);
		}
	}
	
}
