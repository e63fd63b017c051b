/*
 * Encrypts and decrypts text with AES. Key and IV both come from one text key, so any caller with
 * the same key string reads the Base64 output back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CnasSynchronousCommon
{
    /// <summary>AES keyed from a text key; the settings files' own format (Base64 text).</summary>
    public static class EncryptionOperation
    {
        public static string Encrypt(string strText, string strKey)
        {
            using (Aes aes = CreateAes(strKey))
            using (ICryptoTransform transform = aes.CreateEncryptor())
            {
                // Text goes in as UTF-8 bytes, and the cipher bytes come out as Base64 so they can
                // sit in text files.
                byte[] bytes = Encoding.UTF8.GetBytes(strText);
                return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>"" for text that this key cannot decrypt.</summary>
        public static string Decrypt(string strText, string strKey)
        {
            try
            {
                using (Aes aes = CreateAes(strKey))
                using (ICryptoTransform transform = aes.CreateDecryptor())
                {
                    byte[] bytes = Convert.FromBase64String(strText);
                    return Encoding.UTF8.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
                }
            }
            catch (Exception)
            {
                // Text that isn't Base64, a wrong key and bad padding all give "", so this can't
                // be told apart from a stored empty string.
                return "";
            }
        }

        private static Aes CreateAes(string strKey)
        {
            // A null key is treated as an empty one. SHA-256 yields 32 bytes, an AES-256 key, and
            // MD5 yields 16 bytes, matching the AES block size needed for the IV.
            byte[] keyBytes = Encoding.UTF8.GetBytes(strKey ?? "");
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(keyBytes);
            using (MD5 md5 = MD5.Create())
                aes.IV = md5.ComputeHash(keyBytes);
            return aes;
        }
    }
}
