/*
 * Encrypts UTF-8 text to Base64 and back with AES under a key string. Create hashes that string
 * with SHA-256 into a 32-byte key and reuses the hash's first 16 bytes as the IV. Encrypt and
 * Decrypt therefore agree whenever they get the same key string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MITANIA.FrontEnd.Common
{
    /// <summary>
    /// Encrypts a text with a key string (AES, key and IV from the key's SHA-256), in Base64.
    /// </summary>
    public static class Convert1
    {
        public static string Encrypt(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (ICryptoTransform transform = Create(key).CreateEncryptor())
                return System.Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
        }

        public static string Decrypt(string text, string key)
        {
            byte[] data = System.Convert.FromBase64String(text);
            using (ICryptoTransform transform = Create(key).CreateDecryptor())
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
        }

        private static SymmetricAlgorithm Create(string key)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            RijndaelManaged aes = new RijndaelManaged();
            aes.Key = hash;
            byte[] iv = new byte[16];
            // The IV must match the 16-byte block size, so only the first half of the hash is
            // copied.
            Array.Copy(hash, iv, 16);
            aes.IV = iv;
            return aes;
        }
    }
}
