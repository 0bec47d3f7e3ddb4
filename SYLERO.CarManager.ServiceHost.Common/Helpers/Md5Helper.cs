using System;
using System.Security.Cryptography;
using System.Text;

namespace SYLERO.CarManager.ServiceHost.Common.Helpers
{
    /// <summary>
    /// Decrypts the texts that clients and admins encrypt: Base64 of AES-128-CBC (PKCS7) over the
    /// UTF-8 text, with the MD5 of the UTF-8 key as both AES key and IV.
    /// </summary>
    public class Md5Helper
    {
        private static readonly Md5Helper instance = new Md5Helper();

        public static Md5Helper Instance
        {
            get { return instance; }
        }

        public string DecryptString(string cipherText, string key)
        {
            byte[] keyBytes;
            using (var md5 = MD5.Create())
            {
                keyBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var decryptor = aes.CreateDecryptor(keyBytes, keyBytes))
                {
                    byte[] cipher = Convert.FromBase64String(cipherText);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }
    }
}
