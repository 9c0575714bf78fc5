using System;
using System.Linq;
using System.Security.Cryptography;

namespace Encrypter
{
    /// <summary>
    /// Password hashing of the user accounts: a stored password is "salt:hash", both Base64, the
    /// hash being PBKDF2-SHA1 (10000 rounds, 32 bytes) of the password with the salt.
    /// </summary>
    public class StringEncrypter
    {
        private const int Iterations = 10000;
        private const int HashSize = 32;

        /// <summary>
        /// False for a null or malformed stored value.
        /// </summary>
        public bool ValidatePassword(string password, string storedPassword)
        {
            var parts = storedPassword?.Split(':');
            if (parts == null || parts.Length != 2)
                return false;
            try
            {
                return Hash(password ?? string.Empty, Convert.FromBase64String(parts[0])).SequenceEqual(Convert.FromBase64String(parts[1]));
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
                return pbkdf2.GetBytes(HashSize);
        }
    }
}
