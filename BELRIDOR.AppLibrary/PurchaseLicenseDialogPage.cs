/*
 * Dialog page that hosts a web browser for buying a license key. LoadFromBackend shows a progress
 * note, creates a new session GUID and navigates to a store page chosen by branding. Each
 * navigation then updates the note. A confirmation page hides the browser, and any other page
 * shows it and starts a background poll of the session's status address. The poll stores
 * LicenseKey and closes the dialog with a true result once a Key document comes back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BELRIDOR.FoundationLibrary;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Threading;
using BELRIDOR.AppLibrary;
using System.ComponentModel;

namespace BELRIDOR.AppLibrary
{
	public class PurchaseLicenseDialogPage : DialogPage<CustomWebBrowser>
	{
		public override bool OnCommand(CommandContext cc)
		{
			return base.OnCommand(cc);
		}
		
		/// <summary>
		/// The key if successful.
		/// </summary>
		public string LicenseKey { get; set; }

		/// <summary>
		/// This is static, so it is shared by all instances, and each LoadFromBackend replaces it
		/// with a new GUID.
		/// </summary>
		public static string PurchaseSession { get; set; }      
		string CheckStatusAddress { get;set;}

		public PurchaseLicenseDialogPage()
		{
			// These values are assigned before InitializeComponent so that they are already in
			// place when it runs.
			Title = "Purchase License Key";
			DialogTitle = Title;
			StartupSize = new Size(959, 699);
			ContentMargin = 0;
			EnableScrollViewer = false;
			DialogType = DialogType.Close;

			InitializeComponent();
		}
		protected override void InitializeComponent1()
		{
			base.InitializeComponent1();
			// The browser stays hidden until OnNavigated reports a page that loaded.
			Content.Visibility = Visibility.Collapsed;
		}
		public override bool AcceptInput()
		{
			return base.AcceptInput();
		}
		public override void LoadFromBackend()
		{
			base.LoadFromBackend();

			ShowNote = true;
			Note.Body.Margin = new Thickness(32);
			Note.ProgressBar.Visibility = Visibility.Visible;
			NoteText = "Contacting the {0} Web Store...".Fmt(GlobalVariables.Company);
			// OK stays disabled for the whole purchase, and the dialog is closed either through
			// CloseWithResult when a key arrives or as a close-only dialog after confirmation.
			Dialog.OkButton.IsEnabled = false;

			AddHandler(CustomWebBrowser.BrowserNavigatedEvent, new RoutedEventHandler(OnNavigated));
			AddHandler(CustomWebBrowser.BrowserLoadCompletedEvent, new RoutedEventHandler(OnLoadCompleted));

			PurchaseSession = Guid.NewGuid().ToString();
			// If the branding matches none of the three cases, no page is loaded,
			// CheckStatusAddress stays unset and the note keeps its "Contacting" text. The second
			// and third cases navigate to the same purchase page.
			if (Branding.Company == Manufacturer.ValriRex)
			{
				CheckStatusAddress = "https://www.shop.example/ecom/GetStatus.aspx?session={0}".Fmt(PurchaseSession);
				string address = "https://www.shop.example/ecom/PurchaseLicenseKey.aspx?regroot={0}&version={1}&session={2}"
									.Fmt(GlobalVariables.RegistryRoot, GlobalVariables.ProgramVersion, PurchaseSession);
				Content.Navigate(new Url(address));
			}
			else if (Branding.Company == Manufacturer.NorreVel)
			{
				CheckStatusAddress = "https://www.shop.example/ecom/GetStatus.aspx?session={0}".Fmt(PurchaseSession);
				string address = "https://www.shop.example/ecom/PurchaseNorreVelKey.aspx?regroot={0}&version={1}&session={2}"
									.Fmt(GlobalVariables.RegistryRoot, GlobalVariables.ProgramVersion, PurchaseSession);
				Content.Navigate(new Url(address));
			}
			else if (Branding.Company == Manufacturer.JallatoMedia)
			{
				CheckStatusAddress = "https://www.shop.example/ecom/GetStatus.aspx?session={0}".Fmt(PurchaseSession);
				string address = "https://www.shop.example/ecom/PurchaseNorreVelKey.aspx?regroot={0}&version={1}&session={2}"
									.Fmt(GlobalVariables.RegistryRoot, GlobalVariables.ProgramVersion, PurchaseSession);
				Content.Navigate(new Url(address));
			}
		}

		void OnLoadCompleted(object sender, RoutedEventArgs e)
		{
		}

		void OnNavigated(object sender, RoutedEventArgs e)
		{
			BrowserNavigatedEventRoutedEventArgs args = (BrowserNavigatedEventRoutedEventArgs)e;
			if (Content.Is404)
			{
				NoteText = "Oops, failed to contact the {0} Web Store, please try again later".Fmt(GlobalVariables.Company);
			}
			else
			{
				Url url = new Url(args.SourceArgs.Uri);
				// The page name "confirmation" marks a finished purchase, and any other page is
				// treated as part of the store flow.
				if (url.Name == "confirmation")
				{
					Content.Visibility = Visibility.Collapsed;
					NoteText = "The purchase is complete. Waiting for the license key to be delivered (this might take a few minutes)...";
					Dialog.MakeCloseDialog();
				}
				else
				{
					Content.Visibility = Visibility.Visible;
					NoteText = "{0} E-com page loaded!".Fmt(GlobalVariables.Company);
					ExtensionMethods_FrameworkElement.WaitForRender(this);
					// The BackgroundThread check ensures that later navigations do not start a
					// second polling loop.
					if (BackgroundThread == null)
					{
						StartBackgroundThread(new Action(CheckInBackground));
					}
				}
			}
		}
		/// <summary>
		/// Requests the status address every 500 ms on a background thread. Load failures are
		/// swallowed, so polling keeps going, and the loop exits only when a Key root arrives.
		/// </summary>
		void CheckInBackground()
		{
			bool checkStarted = false;
			while (true)
			{
				Thread.Sleep(500);
				XDocument doc = null;
				try
				{
					doc = XDocument.Load(CheckStatusAddress);
					if (doc == null)
						continue;
					if (checkStarted == false && doc.Root.Name == "InProgress")
					{
						checkStarted = true;
					}
					else if (doc.Root.Name == "Key")
					{
						LicenseKey = doc.Root.Value;
						// The dialog is closed through the Dispatcher because this loop runs on a
						// background thread.
						Dispatcher.BeginInvoke(new Action(() =>
						{
							Dialog.CloseWithResult(true);
						}));
						break;
					}
					else if (doc.Root.Name == "InvalidOrder")
					{
						continue;
					}
				}
				catch (Exception ex)
				{
				}
			}
		}
		public override bool ValidateInput()
		{
			return base.ValidateInput();
		}
	}
}
