using System;

namespace BELRIDOR.FoundationLibrary
{
  public static class ExtensionMethods_bool
  {
    /// <summary>
    /// Return True if the nullable flag has no value.
    /// </summary>
    public static Boolean IsCancel(this Boolean? flag)
    {
      // Null means cancelled, as with a dialog result.
      return !flag.HasValue;
    }
    /// <summary>
    /// Return true if flag is true.
    /// </summary>
    public static Boolean IsTrue(this Boolean? flag)
    {
      // Null gives false here and in IsFalse, so !IsTrue() is not the same as IsFalse().
      return flag != null && flag.Value;
    }
    /// <summary>
    /// Return true if flag is false.
    /// </summary>
    public static Boolean IsFalse(this Boolean? flag)
    {
      return flag != null && flag.Value == false;
    }
   
  }
}
