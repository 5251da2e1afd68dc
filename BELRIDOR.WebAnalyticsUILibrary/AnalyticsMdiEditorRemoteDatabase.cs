using BELRIDOR.AppLibrary;
using BELRIDOR.FoundationLibrary;

namespace BELRIDOR.WebAnalyticsUILibrary
{
   public abstract partial class AnalyticsMdiEditor
   {
      /// <summary>
      /// The debug menu's "Install Remote Database": has the server the program uses
      /// (AnalyticsEditor.ServerName) set up and check its database through its web service, and
      /// shows what the server answers (OnInstallDatabaseCommand does the same for the local server).
      /// </summary>
      protected bool OnInstallRemoteDatabaseCommand(CommandContext cc) {
         if (cc.InUpdate) {
            cc.IsEnabled = true;
            return true;
         }
         // Declining marks the command aborted, and nothing is sent to the server.
         if (!UM.ConfirmYesNo("Go ahead and install neccessary tables on the SQL database of the {0} server?".Fmt(AnalyticsEditor.ServerName))) {
            cc.IsAborted = true;
            return true;
         }
         // The server's reply is shown as it comes, with no check of its content.
         string answer = new AnalyticsServiceClient(AnalyticsEditor.ServerName).TestDatabase();
         UM.ConfirmOK(answer);
         return true;
      }
   }
}
