using System;
using System.Security.Cryptography;
using System.Text;

namespace Control
{
    /// <summary>
    /// AES-256-CBC with the SHA-256 of the key text as key. The cipher text is Base64 of the random
    /// 16-byte IV followed by the encrypted UTF-8 bytes.
    /// </summary>
    public static class Encryption
    {
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
                byte[] output = new byte[iv.Length + cipher.Length];
                iv.CopyTo(output, 0);
                cipher.CopyTo(output, iv.Length);
                return Convert.ToBase64String(output);
            }
        }

        /// <summary>
        /// Throws on text that is not Base64, is shorter than the IV, or does not decrypt with this key
        /// to UTF-8.
        /// </summary>
        public static string Decrypt(string cipher, string key)
        {
            byte[] input = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                byte[] plain = aes.DecryptCbc(input.AsSpan(16), input.AsSpan(0, 16));
                return new UTF8Encoding(false, true).GetString(plain);
            }
        }
    }
}
