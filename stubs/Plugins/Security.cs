// Stands in for demo.backend's Security: AES (CBC, PKCS7) with a fixed key; output is IV followed by the cipher text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace demo.backend
{
    public class Security
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("demo.backend.Security stand-in key"));

        public byte[] Encrypt(string plainText)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            return [.. aes.IV, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV)];
        }

        public string Decrypt(byte[] data)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            int ivLength = aes.BlockSize / 8;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength)));
        }
    }
}
