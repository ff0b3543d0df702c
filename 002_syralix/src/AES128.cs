/*
 * Encrypts strings to Base64 and back with AES using one fixed key and IV held in static fields,
 * so Decryption reverses only what Encryption produced with those same values; each call builds
 * and disposes its own Aes instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace syralix
{
    public class AES128
    {
        /// <summary>
        /// The 32-byte length makes Aes use a 256-bit key.
        /// </summary>
        private static readonly byte[] _key = new byte[32] /* placeholder key */;
        private static readonly byte[] _iv = new byte[16] /* placeholder IV */;

        public static String Encryption(String plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.IV = _iv;
                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (var writer = new StreamWriter(cryptoStream))
                        {
                            // Text is written with StreamWriter's default UTF-8 encoding; a null
                            // string writes nothing and yields the ciphertext of empty text.
                            writer.Write(plainText);
                        }
                        // This read comes after the writer's disposal, which closes the
                        // CryptoStream and flushes the final padded block; ToArray still works on
                        // the closed MemoryStream.
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }

        public static String Decryption(String encryptText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.IV = _iv;
                var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                // Invalid Base64 throws FormatException here, while a wrong key or damaged data
                // fails during the read.
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(encryptText)))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(cryptoStream))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
