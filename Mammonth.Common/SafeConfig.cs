using System.Security.Cryptography;
using System.Text;

namespace Mammonth.Common
{
    public static class SafeConfig
    {
        /// <summary>
        /// The 32 lower-case hex digits of the MD5 of the text's UTF-8 bytes.
        /// </summary>
        public static string GetMD5(string text)
        {
            StringBuilder hex = new StringBuilder(32);
            using (MD5 md5 = MD5.Create())
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")))
                    hex.Append(b.ToString("x2"));
            return hex.ToString();
        }
    }
}
