using System;
using BELRIDOR.FoundationLibrary;
using System.Xml.Linq;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// An XML file that defines the contents of an Update.xml file that lives 
    /// next to each installer, and contains additional information needed by
    /// upgrade scripts.
    /// </summary>
    public class UpdateFile : XmlFile
    {
		/// <summary>
		/// The extension has no leading dot.
		/// </summary>
		public static string Extension
		{
			get { return "xml"; }
		}
		/// <summary>
		/// Gets or sets the AvailableVersionForPurchase element. If the user or upgrade script attempts to upgrade CaseMap with
		/// a version of CaseMap less than the AvailableVersionForPurchase, CaseMap will attempt to sell the user the required version.
		/// </summary>
		public string AvailableVersionForPurchase
		{
			get { return Root.GetElementString("AvailableVersionForPurchase"); }
			set { Root.SetElement("AvailableVersionForPurchase", value); }
		}
		
		/// <summary>
		/// Each purchasable version has its own reminder key, "Reminders/" plus the version.
		/// Without a version, reading gives InOneDay and writing does nothing.
		/// </summary>
		public Reminder AvailableVersionForPurchaseReminder
		{
			get
			{
				if (AvailableVersionForPurchase == null)
					return Reminder.InOneDay;
				
				return PersistentSettings.Shared.GetEnum<Reminder>("Reminders/" + AvailableVersionForPurchase, Reminder.InOneDay);
			}
			set
			{
				if (AvailableVersionForPurchase == null)
					return;
				
				PersistentSettings.Shared.Set("Reminders/" + AvailableVersionForPurchase, value);
				// The enum is stored first. The reminder date derived from it is then stored under
				// the matching "RemindersDate/" key.
				AvailableVersionForPurchaseReminderDate = value.ToDate();
			}
		}
		
		public DateTime? AvailableVersionForPurchaseReminderDate
		{
			get
			{
				if (AvailableVersionForPurchase == null)
					return null;
				
				return PersistentSettings.Shared.GetDateTime("RemindersDate/" + AvailableVersionForPurchase);
			}
			set
			{
				PersistentSettings.Shared.Set("RemindersDate/" + AvailableVersionForPurchase, value);
			}
		}
		/// <summary>
		/// Gets or sets the name of the AvailableVersionForPurchase.
		/// </summary>
		public string AvailableVersionForPurchaseName
		{
			get { return Root.GetElementString("AvailableVersionForPurchaseName"); }
			set { Root.SetElement("AvailableVersionForPurchaseName", value); }
		}
		/// <summary>
		/// Gets or sets the URL for downloading an installer for AvailableVersionForPurchase.
		/// </summary>
		public string AvailableVersionForPurchaseLink
		{
			get { return Root.GetElementString("AvailableVersionForPurchaseLink"); }
			set { Root.SetElement("AvailableVersionForPurchaseLink", value); }
		}
		/// <summary>
		/// Gets or sets source product code for the initial purchase of the software. This more important when we are
		/// packaging applications for use with OEMs, but that is not the focus at this time.
		/// </summary>
		public string SourceProductCode
		{
			get { return Root.GetElementString("SourceProductCode"); }
			set { Root.SetElement("SourceProductCode", value); }
		}
		/// <summary>
		/// Gets or sets the exact version of the new zip or msi file. Note that this value may NOT
		/// correspond to the AppVersion information because of internet vendor packages.
		/// </summary>
		public string AvailableVersion
		{
			get { return Root.GetElementString("AvailableVersion"); }
			set { Root.SetElement("AvailableVersion", value); }
		}
		/// <summary>
		/// Gets or sets the msi file name name for the given version.
		/// </summary>
		public IUrl AvailableMsi
		{
			get { return Root.GetElementUrl("AvailableMsi", null); }
			set { Root.SetElement("AvailableMsi", value); }
		}
		/// <summary>
		/// Gets or sets the zip file name for the given version.
		/// </summary>
		public IUrl AvailableZip
		{
			get { return Root.GetElementUrl("AvailableZip", null); }
			set { Root.SetElement("AvailableZip", value); }
		}
		/// <summary>
		/// Gets which file our current application should use for upgrade purposes. If we are currently installed
		/// in program files we will use the msi. If we are executing from anywhere else, we will use the zip.
		/// </summary>
		public IUrl AvailableFileToUse
		{
			get
			{
				// ProgramFiles depends on the process's bitness. A 32-bit process on a 64-bit
				// system gets the x86 folder.
				IUrl programFiles = new Url(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
				
				// This is a plain prefix test on the startup path. Running from anywhere outside
				// that folder picks the zip.
				if (programFiles.IsPrefixOf(Url.StartupPath))
					return AvailableMsi;
				else
					return AvailableZip;
			}
		}
		/// <summary>
		/// Gets the recommended name of the Temp folder into which the updater will install
		/// the upgrade.
		/// </summary>
		public IUrl InstallerTempFolder
		{
			// AvailableVersion must be non-null here, or GetInstallerFolder throws.
			get { return GetInstallerFolder(AvailableVersion); }
		}
		
		/// <summary>
		/// This is the name of the root element of the XML document.
		/// </summary>
		public override string RootTag { get { return "Update"; } }
		#region Constructors
		/// <summary>
		/// Creates a new instance of UpdateFile.
		/// </summary>
		public UpdateFile()
			: this((string)null, (string)null)
		{
		}

		public UpdateFile(XDocument doc)
			: base(doc)
		{
		}

		public UpdateFile(string root)
			: this(root, (string)null)
		{
		}

		/// <summary>
		/// The parameterless constructor and the root-only constructor chain here, so they also get
		/// attribute-per-line, indented output. The XDocument constructor does not set these.
		/// </summary>
		public UpdateFile(string root, string content)
			: base(root, content, new string[0])
		{
			NewLineOnAttributes = true;
			Indent = true;
		}
		#endregion

		public static IUrl GetInstallerFolder(string version)
		{
			IUrl installerFolder = Url.ApplicationTempPath;
			// The version must not be null, since calling ToString on null throws. For example,
			// version "5.1" gives the folder Installer_5.1 under the application temp path.
			string useFolder = "Installer_" + version.ToString();
			installerFolder = installerFolder.AddFolder(useFolder);
			return installerFolder;
		}
    }
}
