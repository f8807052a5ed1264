/*
 * Encrypts and decrypts strings with AES in ECB mode with PKCS7 padding, carrying ciphertext as
 * Base64, for an optional number of repeated rounds. The UTF-8 bytes of the key string are used
 * directly as the key, so their count must be a valid AES key size such as 32. Decrypting with the
 * same key and times reverses encryption.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PrileLia
{
    public static class EncryptUtil
    {
        public const string Key = "REPLACE_WITH_32_CHAR_AES_KEY_000";

        public static string AesEncrypt(string content, string key = Key, int times = 1)
        {
            string Encode(string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }

                var toEncryptArray = Encoding.UTF8.GetBytes(str);
                var rm = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                var cTransform = rm.CreateEncryptor();
                var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }

            // times above one recurses first: times = 2 encrypts the content, then encrypts that
            // Base64 text again. Null or empty input yields null from any round.
            return Encode(times == 1 ? content : AesEncrypt(content, key, times - 1));
        }

        public static string AesDecrypt(string content, string key = Key, int times = 1)
        {
            string Decode(string str)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return null;
                }

                var toEncryptArray = Convert.FromBase64String(str);
                var rm = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes(key),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                var cTransform = rm.CreateDecryptor();
                var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                return Encoding.UTF8.GetString(resultArray);
            }

            // Rounds are peeled from the inner call outward; invalid Base64 throws
            // FormatException, and a padding mismatch from a wrong key throws a
            // CryptographicException.
            return Decode(times == 1 ? content : AesDecrypt(content, key, times - 1));
        }
    }
}
