/*
 * Sets up a XAML-format help system from a source URL. Packaged formats are opened as a zip file,
 * and SourceUrl is redirected to the root help file inside it; that file is then loaded as
 * RootFile. InfoFile exposes RootFile under its concrete type. The document-set and feedback
 * properties forward to it, falling back to null or a default when it is absent. Opened packages
 * and temporary copies are added to ThingsToDispose.
 */
using System;





using System.Xml.Linq;


using System.Windows;

using BELRIDOR.FoundationLibrary;



namespace BELRIDOR.AppLibrary
{
		public partial class XamlHelpHelpSystem : HelpSystem
		{
		/// <summary>
		/// Keeps the URL as given, before LoadHelpSystem redirects SourceUrl into a package.
		/// </summary>
		private IUrl OriginalSourceFile {get;set;}

		/// <summary>
		/// Stays unset when the source matches none of the package extensions.
		/// </summary>
		private ZipFile FilePackage {get;set;}

		public XamlHelpHelpSystemFile InfoFile {
			get {
				// Both LoadHelpSystem overloads put this file type into RootFile. Any other type
				// there makes the cast throw InvalidCastException.
				return (XamlHelpHelpSystemFile)RootFile;
			}
		}

		public override DateTime? DocSetExpirationDate {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.DocSetExpirationDate;
			}
		}

		public override string DocSetFriendlyName {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.DocSetFriendlyName;
			}
		}

		public override string DocSetId {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.DocSetId;
			}
		}

		/// <summary>
		/// Defaults to Help when no info file is loaded.
		/// </summary>
		public override DocSetType DocSetType {
			get {
				if (InfoFile == null)
				return DocSetType.Help;
				return InfoFile.DocSetType;
			}
		}

		/// <summary>
		/// Falls back to the base class layout rather than null.
		/// </summary>
		public override HelpLayout? HelpLayout {
			get {
				if (InfoFile == null)
				return base.HelpLayout;
				return InfoFile.HelpLayout;
			}
		}

		public override string SubmissionServer {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.SubmissionServer;
			}
		}

		public override string FeedbackRecipients {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.FeedbackRecipients;
			}
		}

		public override string ErrorRecipients {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.ErrorRecipients;
			}
		}

		public override string ReportRecipients {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.ReportRecipients;
			}
		}

		public override IUrl SubmitPage {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.SubmitPage;
			}
		}

		public override IUrl OnSubmittedPage {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.OnSubmittedPage;
			}
		}

		public override string GoogleAnalyticsId {
			get {
				if (InfoFile == null)
				return null;
				return InfoFile.GoogleAnalyticsId;
			}
		}

		public XamlHelpHelpSystem(UIElement c)
			: base(c) {
		}

		protected override void LoadHelpSystem() {
			OriginalSourceFile = SourceUrl;
			// For an Android help package, the zip is opened in place and the root is
			// _Root.androidhelp inside it.
			if (SourceUrl.HasExtensionIn(FileExtensions.AndroidHelp.Extensions)) {
				FilePackage = FileSystem.Default.OpenZipFileReadOnly(OriginalSourceFile);
				ThingsToDispose.Add(FilePackage);
				SourceUrl = SourceUrl.AddWithinZipFile("_Root.androidhelp");
			} else if (SourceUrl.HasExtensionIn(FileExtensions.AndroidApp.Extensions)) {
				var tmpFile = FileSystem.Default.GenerateTemporary(FileExtensions.AndroidHelp.DefaultExtension);
				using (var src = FileSystem.Default.OpenZipFileReadOnly(OriginalSourceFile))
				using (var org = src.GetStream(new Url("assets/help.androidhelpz"))) {
					FileSystem.Default.WriteUrl(org, tmpFile);
					// Registers the temporary copy in ThingsToDispose, alongside the package
					// opened from it.
					ThingsToDispose.Add(new DisposableUrl(tmpFile));
					FilePackage = FileSystem.Default.OpenZipFileReadOnly(tmpFile);
					ThingsToDispose.Add(FilePackage);
					SourceUrl = tmpFile.AddWithinZipFile("_Root.androidhelp");
				}
			} else if (SourceUrl.HasExtensionIn(FileExtensions.XamlCompressedHelp.Extensions)) {
				// Compressed XAML help and Silverlight packages differ only in where the root file
				// sits inside the zip.
				FilePackage = FileSystem.Default.OpenZipFileReadOnly(OriginalSourceFile);
				ThingsToDispose.Add(FilePackage);
				SourceUrl = SourceUrl.AddWithinZipFile("_XamlHelp.xamlhelp");
			} else if (SourceUrl.HasExtensionIn(FileExtensions.Silverlight.Extensions)) {
				FilePackage = FileSystem.Default.OpenZipFileReadOnly(OriginalSourceFile);
				ThingsToDispose.Add(FilePackage);
				SourceUrl = SourceUrl.AddWithinZipFile("_XamlHelp/_XamlHelp.xamlhelp");
			}

			// A source with none of these extensions keeps its SourceUrl and is loaded directly.
			IsAutoSyncTocEnabledByDefault = true;
			RootFile = new XamlHelpHelpSystemFile();
			// The back-reference is assigned before Load is called, so it is already in place
			// while Load runs.
			RootFile.HelpSystem = this;
			((BaseFile)RootFile).Load(SourceUrl);
		}

		/// <summary>
		/// Adopts an already loaded file instead of reading from a URL. No package is opened and
		/// nothing is added to ThingsToDispose.
		/// </summary>
		public void LoadHelpSystem(XamlHelpHelpSystemFile f) {
			f.HelpSystem = this;
			SourceUrl = f.SourceUrl;
			IsAutoSyncTocEnabledByDefault = true;
			RootFile = f;
		}

		/// <summary>
		/// Adds nothing beyond the base class's settings loading.
		/// </summary>
		public override void LoadSettings() {
			base.LoadSettings();
		}
		}
}
