using System;
using System.Security.Cryptography;
using System.Text;

namespace Bellaria.Security
{
    /// <summary>
    /// AES-256 (CBC) of UTF-8 text as Base64. Key and IV come from the password (PBKDF2), with the
    /// salt taken from the password too unless given, so the same text and password always give the
    /// same cipher text: stored ids are looked up by it.
    /// </summary>
    public static class AES
    {
        public static string Encrypt(string plainText, string password, byte[] salt = null, byte[] iv = null)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            using (Aes aes = Create(password, salt, iv))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// A missing or empty stored value (a fresh install) comes back as it is; text that is not
        /// this password's cipher text throws.
        /// </summary>
        public static string Decrypt(string cipherText, string password, byte[] salt = null, byte[] iv = null)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Create(password, salt, iv))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create(string password, byte[] salt, byte[] iv)
        {
            byte[] pwd = Encoding.UTF8.GetBytes(password);
            if (salt == null)
            {
                using (SHA256 sha = SHA256.Create())
                {
                    salt = sha.ComputeHash(pwd);
                }
            }
            byte[] derived = Rfc2898DeriveBytes.Pbkdf2(pwd, salt, 1000, HashAlgorithmName.SHA256, 48);
            Aes aes = Aes.Create();
            aes.Key = new ArraySegment<byte>(derived, 0, 32).ToArray();
            aes.IV = iv ?? new ArraySegment<byte>(derived, 32, 16).ToArray();
            return aes;
        }
    }
}
