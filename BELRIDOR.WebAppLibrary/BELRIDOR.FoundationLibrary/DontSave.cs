/*
 * Defines a parameterless exception that code can throw to signal that the user aborted an
 * operation.
 */
using System;

namespace BELRIDOR.FoundationLibrary
{
    //------------------------------------------------------------------
    #region UserAbortedException
    public class UserAbortedException : Exception
    {
        public UserAbortedException()
        {
        }
    }
    #endregion
    //------------------------------------------------------------------


}
