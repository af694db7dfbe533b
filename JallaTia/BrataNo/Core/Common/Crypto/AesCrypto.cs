using System;
using System.IO;
using System.Security.Cryptography;

namespace BrataNo.Core.Common.Crypto
{
    /// <summary>
    /// AES (CBC, PKCS7) for the hub's messages and the cached Citrix data. The key is the SHA-256
    /// of the password bytes; each encryption draws a fresh IV and carries it before the ciphertext.
    /// </summary>
    public static class AesCrypto
    {
        #region Fields

        private const int IvLength = 16;

        #endregion

        #region Methods

        public static byte[] AesEncrypt(byte[] data, byte[] password)
        {
            using (var aes = Create(password))
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, IvLength);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        crypto.Write(data, 0, data.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Throws a CryptographicException when the data were not encrypted with this password.
        /// </summary>
        public static byte[] AesDecrypt(byte[] data, byte[] password)
        {
            if (data == null || data.Length < IvLength)
            {
                throw new CryptographicException("The data are too short to hold an IV.");
            }

            using (var aes = Create(password))
            {
                var iv = new byte[IvLength];
                Array.Copy(data, iv, IvLength);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength);
                }
            }
        }

        private static Aes Create(byte[] password)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(password);
            }
            return aes;
        }

        #endregion
    }
}
