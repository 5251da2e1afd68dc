/*
 * Registers file-extension icons and open handlers for document-set file types. Register1 first
 * runs the base registration. It then registers one group of project, exchange and template
 * extensions, chosen by the active brand. Last, it registers the topic, TOC, snippet and resource
 * extensions, which are the same for every brand. The same image index is passed for every list,
 * so all these types share one icon.
 */
using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.DocSetLibrary
{
	public class DocSetFileIconInstaller : FileIconInstaller
	{
		#region DocSetFileIconInstaller()

		public DocSetFileIconInstaller()
		{
		}
		#endregion
		#region protected override void Register1()

		protected override void Register1()
		{
			// The base registrations come first, and the document-set registrations below are
			// added after them.
			base.Register1();
			// This one value, 3, is used for every call below; changing it changes the icon of
			// every type registered here.
			int imageIndex = 3;
			// Only one branch runs, tested in the order Twister, Quiz, Survey, Ballot, and each
			// registers that brand's project, exchange and template lists.
			if (Branding.Name == Brand.Twister)
			{
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexTwisterProject.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexTwisterProjectExchange.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexTwisterProjectTemplate.Extensions);
			}
			else if (Branding.Name == Brand.Quiz)
			{
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexQuizProject.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexQuizProjectExchange.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexQuizProjectTemplate.Extensions);
			}
			else if (Branding.Name == Brand.Survey)
			{
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexSurveyProject.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexSurveyProjectExchange.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexSurveyProjectTemplate.Extensions);
			}
			else if (Branding.Name == Brand.Ballot)
			{
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexBallotProject.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexBallotProjectExchange.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexBallotProjectTemplate.Extensions);
			}
			else
			{
				// Any other brand value falls back to the XamlHelp project, exchange and template
				// extensions.
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexXamlHelpProject.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexXamlHelpProjectExchange.Extensions);
				RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexXamlHelpProjectTemplate.Extensions);
			}

			// These four lists are registered whatever the brand, after the brand-specific ones.
			RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexTopic.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexToc.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexSnippet.Extensions);
			RegisterFileExtensionIconAndOpenHandlerList(imageIndex, BELRIDOR.FoundationLibrary.FileExtensions.RalrarexResource.Extensions);
		}
		#endregion
	}
}
