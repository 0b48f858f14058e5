using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace LorneLio.Utility
{
    public static class StringExtensions
    {
        /// <summary>
        /// The MD5 of the bytes of the file at this path, as lower-case hex.
        /// </summary>
        public static string GetMD5Hash(this string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(filePath))
            {
                return string.Concat(md5.ComputeHash(fs).Select(b => b.ToString("x2")));
            }
        }
    }
}
