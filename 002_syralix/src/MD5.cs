/*
 * Hashes UTF-8 text or raw bytes with MD5 and returns uppercase hex with no separators.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace syralix
{
    public class MD5
    {
        public static String Encryption(String plainText) => Encryption(Encoding.UTF8.GetBytes(plainText));
        public static String Encryption(Byte[] bytes)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                // "0A-FF" style output loses its dashes to become "0AFF", 32 characters here.
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", String.Empty);
            }
        }
    }
}
