using System.Security.Cryptography;
using System.Text;

namespace FenbeDor.IVUS.Core.Helpers
{
    /// <summary>
    /// MD5 签名
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// 文本（UTF-8）的 MD5，小写十六进制
        /// </summary>
        public static string MakeSign(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
