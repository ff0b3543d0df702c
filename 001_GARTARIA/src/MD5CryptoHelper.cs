/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 uppercase hex
 * characters with the hyphens removed.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GARTARIA
{
    public class MD5CryptoHelper
    {
        public static string MD5ComputeHash(string dataString)
        {
            using (var md5 = MD5.Create())
            {
                var hashData = md5.ComputeHash(Encoding.UTF8.GetBytes(dataString));
                return BitConverter.ToString(hashData).Replace("-", "");
            }
        }
    }
}
