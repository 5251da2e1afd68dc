/*
 * Drives an update dialog page through checking for a newer version, downloading it and handing it
 * to an installer. BackgroundMode carries the phase between calls. LoadFromBackend either starts a
 * check or shows a personal-code prompt, OnBackgroundThreadFinished turns each finished check or
 * download into the next prompt, and ValidateInput acts on the current phase. Checks and downloads
 * run through StartBackgroundThread, and UpdateFile, PrivateCode and DownloadedFile carry results
 * from one phase to the next. Installing writes an upgrade description beside a copied installer
 * executable and then shuts the application down.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.AppLibrary
	{
	public class CheckForUpdatesDialogPage : DialogPage<CheckForUpdatesContent>
		{
		enum Mode
			{
			Checking,
			Downloading,
			Ready,
			NotStarted,
			NotStartedPersonal,
			}
		public UpdateFile UpdateFile { get; set; }
		public bool PrivateMode { get; set; }
		public bool AllowPrivate { get; set; }
		/// <summary>
		/// Never initialised, so it starts at Checking, the first member of Mode, until
		/// LoadFromBackend sets it.
		/// </summary>
		Mode BackgroundMode { get; set; }
		/// <summary>
		/// Temporary target of the download, created in ValidateInput. OnBackgroundThreadFinished
		/// checks that it exists and is not empty, and the installer description records it as its
		/// source.
		/// </summary>
		public IUrl DownloadedFile { get; set; }
		/// <summary>
		/// Sent with the update-file request. It is read from the private code box before a
		/// personal check.
		/// </summary>
		public string PrivateCode { get; set; }
		public CheckForUpdatesDialogPage()
			{
			Title = "Checking for updates";
			DialogTitle = Title;
			EnableScrollViewer = false;
			StartupSize = new System.Windows.Size(566, 275);
			DialogOkCaption = "Download";
			AllowPrivate = true; 
			InitializeComponent();
			}
		protected override void InitializeComponent1()
			{
			base.InitializeComponent1();
			ProgressBar = Content._mProgress;
			// Six reminder choices with one day as the default. OnInputChanged copies the chosen
			// value onto UpdateFile.
			Content._mMajorRemind.AddItem("Remind me about this new version everytime the program is started", Reminder.OnLaunch);
			Content._mMajorRemind.AddItem("Remind me tomorrow about this new version", Reminder.InOneDay);
			Content._mMajorRemind.AddItem("Remind me in one week about this new version", Reminder.InOneWeek);
			Content._mMajorRemind.AddItem("Remind me in two weeks about this new version", Reminder.InTwoWeeks);
			Content._mMajorRemind.AddItem("Remind me in a month about this new version", Reminder.InOneMonth);
			Content._mMajorRemind.AddItem("Never remind me about this new major version", Reminder.Never);
			Content._mMajorRemind.SetControlValue(Reminder.InOneDay);
			}
		public override void LoadFromBackend()
			{
			base.LoadFromBackend();
			Content._mLocalVersion.Inlines.SetFormat("Your installed version is [b]{0}[/b].".Fmt(System.Windows.Application.Current.GetFileVersionSource()));
			// Personal path: turn OK into a personal check and wait. Setting NotStarted makes the
			// next ValidateInput run the check.
			if (PrivateMode || BackgroundMode == Mode.NotStartedPersonal)
				{
				Content._mTop.SetVisible(false);
				Dialog.OkButton.Content = "Check for Personal Update";
				Dialog.OkButton.IsEnabled = true;
				Content._mPrivateGroup.SetVisible(true);
				BackgroundMode = Mode.NotStarted;
				return;
				}
			Dialog.OkButton.IsEnabled = false;
			Content._mPrivateGroup.SetVisible(false);
			BackgroundMode = Mode.Checking;
			// Without a supplied update file, fetch one on a background thread. With one, show it
			// at once through the same result handler, in Checking mode.
			if (UpdateFile == null)
				{
				Content._mBottom.IsEnabled = false;
				if (PrivateMode)
					PrivateCode = Content._mPrivateCode.GetControlString();
				StartBackgroundThread(() =>
					{
					CheckForUpdates();
					});
				return;
				}
			OnBackgroundThreadFinished();
			}
		public override object LookupVariable(string name)
			{
			if (name == "TITLE")
				return GlobalVariables.ProgramShortTitle;
			// The NEW names resolve only once an update file exists. Before that, and for any
			// other name, the base lookup answers.
			if (UpdateFile != null)
				{
				if (name == "NEWVERSION")
					return UpdateFile.AvailableVersionForPurchase;
				if (name == "NEWLINK")
					return UpdateFile.AvailableVersionForPurchaseLink;
				if (name == "NEWNAME")
					return UpdateFile.AvailableVersionForPurchaseName;
				}
			return base.LookupVariable(name);
			}
		protected override void OnInputChanged(object c)
			{
			if (c == Content._mMajorRemind)
				UpdateFile.AvailableVersionForPurchaseReminder = Content._mMajorRemind.GetControlValue(Reminder.InOneDay);
			base.OnInputChanged(c);
			}
		/// <summary>
		/// Advances the page by phase: start a check, install, or start a download. Every path
		/// except the install path returns false.
		/// </summary>
		public override bool ValidateInput()
			{
			bool b;
				{
				if (!base.ValidateInput())
					return false;
				// Not started: when the private code box is shown it must not be empty, and then
				// the check runs in the background.
				if (BackgroundMode == Mode.NotStarted || BackgroundMode == Mode.NotStartedPersonal)
					{
					if (Content._mPrivateGroup.IsVisible && !ValidateNonEmpty(Content._mPrivateCode))
						return false;
					Content._mTop.SetVisible(true);
					// The code is re-read when personal mode is on, when the box is visible or
					// when no code is held yet.
					if (PrivateMode || Content._mPrivateGroup.IsVisible || PrivateCode.IsNull())
						PrivateCode = Content._mPrivateCode.GetControlString();
					StartBackgroundThread(() =>
						{
						CheckForUpdates();
						});
					return false;
					}
				// Ready: after confirmation, stage the installer in the temp folder and shut down.
				// This is the only path that returns true.
				if (BackgroundMode == Mode.Ready)
					{
					var message = "Confirm exiting the application and upgrade to the new version.";
					if (GlobalVariables.ApplicationType == ApplicationType.OfficeAddIn)
						message = "Confirm upgrading to the new version.\n\n" +
							"Note that you will have to manually exit and restart the Office application for the new version to be in effect.";
					UM.Format(message);
					b = UM.ConfirmOKCancel();
					if (!b)
						return false;

					var parent = UpdateFile.InstallerTempFolder;

					// The upgrade description and the installer executable go into
					// InstallerTempFolder, with three libraries copied next to them. The
					// executable's name depends on Branding.Company.
					var newUpgradeFile = parent.AddFile("Upgrade", InstallerFile.Extension);

					string exeName = "WebAnalysisInstaller.exe";

					if (Branding.Company == Manufacturer.NorreVelMedia)
						exeName = "NorreVelInstaller.exe";

					if(Branding.Company == Manufacturer.JallatoMedia)
						exeName = "NorreVelInstaller.exe";

					var newUpgradeExeFile = parent.AddFile(exeName);

					FileSystem.Default.CopyFile(new Url("app:BELRIDOR.AppLibrary.dll"), parent.AddFile("BELRIDOR.AppLibrary.dll"), DeleteOldAction.Skip, ReadOnlyAction.Skip);
					FileSystem.Default.CopyFile(new Url("app:WPFToolkit.dll"), parent.AddFile("WPFToolkit.dll"), DeleteOldAction.Skip, ReadOnlyAction.Skip);
					FileSystem.Default.CopyFile(new Url("app:DotNetZip.dll"), parent.AddFile("DotNetZip.dll"), DeleteOldAction.Skip, ReadOnlyAction.Skip);

					FileSystem.Default.CopyFile(new Url("app:{0}".Fmt(exeName)), newUpgradeExeFile, DeleteOldAction.Skip, ReadOnlyAction.Skip);
					// Records the downloaded package and the available version as the source, and
					// the running version, product code and executable path as the target.
					var upgrade = new InstallerFile
						{
						Application = GlobalVariables.ProgramTitle,
						SourceApplication = DownloadedFile,
						SourceVersion = UpdateFile.AvailableVersion,
						TargetVersion = CustomApplication.Current.GetFileVersionSource(),
						TargetProductCode = CustomApplication.CheckForUpdatesProductCode,
						TargetApplication = Url.CodeBaseFolder.AddFile(Url.ExecutablePath.Name)
						};
					upgrade.Save(newUpgradeFile);
					UM.TrySendFile(newUpgradeExeFile, newUpgradeFile);
					System.Windows.Application.Current.Shutdown();
					return true;
					}
				// Reached after a check found a newer version, because that result leaves the mode
				// at Checking. Without a usable file this installation type has no update.
				if (UpdateFile.AvailableFileToUse == null)
					{
					UM.Format("There is no new version available for this type of installation. Perhaps you are running a Virtual Client?");
					UM.ConfirmOK();
					return false;
					}
				Content._mMessage.Inlines.SetFormat("Downloading version [b]{0}[/b].".Fmt(UpdateFile.AvailableVersion));
				Dialog.OkButton.IsEnabled = false;
				Content._mCaption.Text = "Downloading the new version...";
				Content._mProgress.IsIndeterminate = true;
				Content._mProgress.Value = 0;
				Content._mTop.SetVisible(true);
				Content._mBottom.IsEnabled = false;
				// The temporary file takes its name and extension from the source, so a source
				// named Setup.zip yields a temporary Setup file with the zip extension.
				var src = new Url(UpdateFile.AvailableFileToUse);
				DownloadedFile = FileSystem.Default.GenerateTemporary(src.NameWithoutExtension, src.Extension);
				BackgroundMode = Mode.Downloading;
				StartBackgroundThread(() =>
					{
					DownloadFile(src, DownloadedFile);
					});
				}
			return false;
			}
		/// <summary>
		/// Shows the outcome of the finished step according to BackgroundMode. Any other mode only
		/// re-enables the bottom panel.
		/// </summary>
		protected override void OnBackgroundThreadFinished()
			{
			base.OnBackgroundThreadFinished();
			Content._mBottom.IsEnabled = true;
			if (BackgroundMode == Mode.Downloading)
				{
				// A missing or zero-byte download counts as a failure and turns the dialog into a
				// close dialog.
				if (!DownloadedFile.DoesFileExist() || DownloadedFile.TryGetByteSize() == 0)
					{
					Dialog.MakeCloseDialog();
					Content._mMessage.Inlines.SetFormat("Failed to download the new version. Please try again later.");
					return;
					}
				Content._mTop.SetVisible(false);
				Content._mLocalVersion.SetVisible(false);
				Content._mPrivateGroup.SetVisible(false);
				Content._mMessage.Inlines.SetFormat("[b]The new version is ready to be installed![/b]");
				BackgroundMode = Mode.Ready;
				Dialog.OkButton.Content = "Install...";
				Dialog.OkButton.IsEnabled = true;
				}
			else if (BackgroundMode == Mode.Checking)
				{
				Content._mTop.SetVisible(false);
				Content._mPrivateGroup.SetVisible(false);
				CompileContent();
				// Stays null when the request threw, because CheckForUpdates assigns UpdateFile
				// only on success.
				if (UpdateFile == null)
					{
					Dialog.MakeCloseDialog();
					Content._mMessage.Inlines.SetFormat("Failed to download version info!");
					return;
					}
				Content._mMajorVersionPanel.SetVisible(UpdateFile.AvailableVersionForPurchase != null);
				Content._mMajorRemind.SetControlValue(UpdateFile.AvailableVersionForPurchaseReminder);
				// No available version, or the same one as installed, means nothing to install.
				// Both branches set NotStartedPersonal, so the next OK runs another check.
				if (UpdateFile.AvailableVersion == null || UpdateFile.AvailableVersion == System.Windows.Application.Current.GetFileVersionSource())
					{
					Content._mBottom.SetVisible(true);
					if (PrivateMode || Content._mPrivateGroup.IsVisible)
						{
						Content._mMessage.Text = "There are no personal updates available.";
						UM.Format("There are no personal updates available at this time.");
						UM.ConfirmOK();
						BackgroundMode = Mode.NotStartedPersonal;
						return;
						}
					else
						{
						Content._mMessage.Text = "There are no new updates available.";
						BackgroundMode = Mode.NotStartedPersonal;
						Content._mPrivateGroup.SetVisible(true);
						// Without AllowPrivate there is no further step, so the dialog becomes a
						// close dialog.
						if (AllowPrivate)
							{
							Dialog.OkButton.Content = "Check for Personal Update";
							Dialog.OkButton.IsEnabled = true;
							}
						else
							Dialog.MakeCloseDialog();
						}
					return;
					}
				// A newer version was found. The mode stays Checking, which ValidateInput treats
				// as the signal to start the download.
				Dialog.OkButton.Content = "Download";
				Content._mBottom.IsEnabled = false;
				Content._mMessage.Inlines.SetFormat("A new version - [b]{0}[/b] - is available. Click [b]Download[/b] to download it.".Fmt(UpdateFile.AvailableVersion));
				Dialog.OkButton.IsEnabled = true;
				}
			}
		protected override void CheckRefreshStatus()
			{
			base.CheckRefreshStatus();
			}
		/// <summary>
		/// Runs on the background thread. On failure it shows a warning over CachedWindow and
		/// leaves UpdateFile unchanged. The callers shown ignore the bool it returns.
		/// </summary>
		bool CheckForUpdates()
			{
			BackgroundMode = Mode.Checking;
			try
				{
				UpdateFile = System.Windows.Application.Current.DownloadUpdateFile(CheckTime.User, PrivateCode);
				}
			catch (Exception x)
				{
				var um = new UserMessenger(CachedWindow);
				um.Format("Failed to download the latest update file".Colon());
				um.AddLine("");
				um.AddLine("");
				um.AddLine(x.Message);
				um.ReportWarning();
				return false;
				}
			return true;
			}
		}
	}
