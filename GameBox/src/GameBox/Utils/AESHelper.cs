/*
 * Encrypts and decrypts strings with AES in ECB mode with PKCS7 padding. The key is the UTF-8
 * bytes of a passphrase, and the cipher text travels as Base64.
 */
using System.Security.Cryptography;
using System.Text;

namespace GameBox.Utils
{
    public class AESHelper
    {
        /// <summary>
        /// The key must encode to 16, 24 or 32 bytes. Null or empty input returns null. A 20-byte
        /// string pads to 32 bytes, giving 44 Base64 characters, and an exact 16 bytes gains a full
        /// padding block, also reaching 32.
        /// </summary>
        public static string AesEncrypt(string str, string key)
        {
            if (string.IsNullOrEmpty(str)) return null;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string AesDecrypt(string str, string key)
        {
            if (string.IsNullOrEmpty(str)) return null;
            // Input that is not valid Base64 throws here before any decryption.
            byte[] toEncryptArray = System.Convert.FromBase64String(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

            return Encoding.UTF8.GetString(resultArray);
        }
    }
}
