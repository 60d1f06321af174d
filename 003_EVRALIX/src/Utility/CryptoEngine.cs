using System.Security.Cryptography;
using System.Text;

namespace EVRALIX.Utility
{
    /// <summary>
    /// AES (CBC, PKCS7) encryption of text for the project files: the UTF-8 bytes of the text are
    /// encrypted and stored as Base64.
    /// </summary>
    public static class CryptoEngine
    {
        /// <summary>
        /// Base64 of the encrypted text; a null or empty text gives "".
        /// </summary>
        public static string EncryptAES(string plainText, byte[] key, byte[] iv)
        {
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;
            using Aes aes = Aes.Create();
            aes.Key = key;
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(aes.EncryptCbc(data, iv, PaddingMode.PKCS7));
        }

        /// <summary>
        /// The text EncryptAES encrypted; a null or empty value gives "".
        /// </summary>
        public static string DecryptAES(string cipherText, byte[] key, byte[] iv)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;
            using Aes aes = Aes.Create();
            aes.Key = key;
            byte[] data = aes.DecryptCbc(Convert.FromBase64String(cipherText), iv, PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(data);
        }
    }
}
