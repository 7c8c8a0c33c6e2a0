using System;
using System.Security.Cryptography;
using System.Text;

namespace com.quadaro.commons
{
    /// <summary>
    /// Encrypts text for the current user with the system's data protection, so no key is kept in
    /// the program; the result is Base64 text.
    /// </summary>
    public static class EncryptionHelper
    {
        public static string Encrypt(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser));
        }

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
        }
    }
}
