/*
 * Protects strings with the Windows data protection API: the text is encoded as UTF-8, protected
 * for the current user or for the machine according to Store, and carried as base64 text.
 * Decryption reverses each step with the same scope, and null in gives null out.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>
    /// Encrypts settings with the Windows data protection API, for the current user
    /// (UserStore) or for the machine (MachineStore).
    /// </summary>
    public class DataProtector : ICryptoHelper
    {
        static DataProtector _smUserStore;

        public Store Store { get; private set; }

        public static DataProtector UserStore
        {
            get
            {
                // Created on first use and then shared by every caller of UserStore.
                if (_smUserStore == null)
                    _smUserStore = new DataProtector(Store.UserStore);
                return _smUserStore;
            }
        }

        public DataProtector(Store store)
        {
            Store = store;
        }

        DataProtectionScope Scope
        {
            // Any store other than MachineStore maps to the current-user scope.
            get { return Store == Store.MachineStore ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser; }
        }

        public string EncryptToBase64(string x)
        {
            if (x == null)
                return null;
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, Scope));
        }

        public string DecryptFromBase64(string base64)
        {
            if (base64 == null)
                return null;
            // Unprotect throws a CryptographicException when the data cannot be opened under this
            // scope, such as data protected by another user.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(base64), null, Scope));
        }
    }
}
