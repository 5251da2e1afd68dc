/*
 * Numbers each product line the code can identify itself as; the explicit values run from 0 to 18
 * without gaps.
 */
namespace BELRIDOR.FoundationLibrary
{
	public enum Brand
	{
		Forms=0,
		HelpBrowser=1,
		XamlHelpStudio=2,
		Xaml4Word=3,
		SurveyStudio=4,
		QuizStudio=5,
		BallotStudio=6,
		Twister=7,
		SubmissionServer=8,
		ExceptionServer=9,
		LicenseKeyManager=10,
		Analytics=11,
		Analytics4Edu=12,
		Analytics4Enterprise=13,
		Statistics=14,
		HelpStats=15,
		GAStudio=16,
		TrackingServer=17,
		Installer=18
	}
}
