/*
 * Holds fixed English labels for dialog buttons and for property states, exposed as static
 * getters.
 */
namespace BELRIDOR.AppLibrary
{
   using BELRIDOR.FoundationLibrary;

   public abstract class SharedStrings
   {
      #region Dialog
      public static string DialogApply { get { return "Apply"; } }
      public static string DialogCancel { get { return "Cancel"; } }
      public static string DialogClose { get { return "Close"; } }
      public static string DialogNo { get { return "No"; } }
      public static string DialogOk { get { return "OK"; } }
      public static string DialogYes { get { return "Yes"; } }
      #endregion

      #region Shared Property Strings
      /// <summary>
      /// Each property-state string is wrapped in parentheses by the Paren extension, so NotSet
      /// yields "(not set)", the same text ToUIString returns for empty input.
      /// </summary>
      public static string MultipleValues { get { return "multiple values".Paren(); } }
      public static string NotSet { get { return "not set".Paren(); } }
      public static string NoSelection { get { return "no selection".Paren(); } }
      public static string UseProjectSetting { get { return "use project level setting".Paren(); } }
      #endregion


   }
}
