using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MacMBoxExport
{
    /// <summary>
    /// The config file's line encoding: AES with a key derived from the given key text, written as
    /// Base64.
    /// </summary>
    public static class Security
    {
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                byte[] bData = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bData, 0, bData.Length));
            }
        }

        /// <summary>
        /// Throws on text that is not Base64. A wrong key usually fails the padding check.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                byte[] bData = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bData, 0, bData.Length));
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            // SHA-256 gives 32 bytes, which makes an AES-256 key. MD5 of that gives the 16-byte
            // IV, so one key text fixes both.
            byte[] bHash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.Key = bHash;
            aes.IV = MD5.HashData(bHash);
            return aes;
        }
    }
}
