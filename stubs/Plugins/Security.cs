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
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return result;
        }

        public string Decrypt(byte[] data)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            int ivLength = aes.BlockSize / 8;
            if (data == null || data.Length < 2 * ivLength) throw new CryptographicException("Cipher text too short.");
            byte[] iv = data.AsSpan(0, ivLength).ToArray();
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), iv));
        }
    }
}
