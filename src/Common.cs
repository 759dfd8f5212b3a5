/*
 * Turns a string into a lowercase hexadecimal MD5 digest, used to derive hardware identifiers and
 * the expected license validation token.
 */
using System.Security.Cryptography;
using System.Text;

namespace CopyProtectSoftware
{
    public static class Common
    {
        public static string ComputeHashAsString(string internalCode)
        {
            var codeAsBytes = Encoding.ASCII.GetBytes(internalCode);
            var hash = new MD5CryptoServiceProvider().ComputeHash(codeAsBytes);
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                // "x2" pads each byte to two hex digits, so a 16-byte hash gives 32 characters.
                sb.Append(hash[i].ToString("x2"));
            }
            var finalString = sb.ToString().ToLower();

            return finalString;
        }
    }
}
