/*
 * Chooses whether publishing goes over FTP or to a submission server.
 */
namespace BELRIDOR.AppLibrary
{
	public enum PublishMethod
	{
		FTP=0,
		SubmissionServer=1
	}
}
