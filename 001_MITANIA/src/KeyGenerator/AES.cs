/*
 * Encrypts text to uppercase hex and back under a key and IV the caller passes. Encrypt and
 * Decrypt each get a new cipher from Create, and only the text encoding is kept between calls. The
 * same encoding, key and IV must therefore be used both ways.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace KeyGenerator
{
    /// <summary>
    /// AES with the key and IV the caller passes. Byte-wise CFB without padding, so the cipher text
    /// (written in hex) is twice as long as the text.
    /// </summary>
    public class AES
    {
        private readonly Encoding encoding;

        public AES(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public string Encrypt(string text, byte[] key, byte[] iv)
        {
            using (ICryptoTransform transform = Create().CreateEncryptor(key, iv))
            {
                byte[] data = encoding.GetBytes(text);
                // BitConverter gives pairs like "3F-A0"; dropping the dashes leaves two hex digits
                // per byte.
                return BitConverter.ToString(transform.TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
            }
        }

        public string Decrypt(string text, byte[] key, byte[] iv)
        {
            using (ICryptoTransform transform = Create().CreateDecryptor(key, iv))
            {
                // Two hex digits make one byte, so an odd last digit is dropped and a non-hex pair
                // makes Convert.ToByte throw.
                byte[] data = new byte[text.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = System.Convert.ToByte(text.Substring(i * 2, 2), 16);
                return encoding.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static SymmetricAlgorithm Create()
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CFB;
            aes.FeedbackSize = 8;
            aes.Padding = PaddingMode.None;
            return aes;
        }
    }
}
