/*
 * Hashes UTF-8 text or raw bytes with SHA-1 and returns uppercase hex with no separators.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace syralix
{
    public class SHA1
    {
        public static String Encryption(String plainText) => Encryption(Encoding.UTF8.GetBytes(plainText));
        public static String Encryption(Byte[] bytes)
        {
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                // "0A-FF" style output loses its dashes to become "0AFF", 40 characters here.
                return BitConverter.ToString(sha1.ComputeHash(bytes)).Replace("-", String.Empty);
            }
        }
    }
}
