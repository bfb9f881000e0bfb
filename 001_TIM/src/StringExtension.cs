using System;
using System.Text;

namespace TIM
{
    public static class StringExtension
    {
        /// <summary>
        /// 字符串转UTF8字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetUTF8String(this string str)
        {
            //支持中文
            byte[] b = Encoding.UTF8.GetBytes(str);//GetBytes()是为了满足字符的不同国别编写方式，相当于一个缓冲
            return Encoding.UTF8.GetString(b);
        }


        //字符串转UTF8字符串
        public static string ToUTF8String(this string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();
            Byte[] encodedBytes = utf8.GetBytes(unicodeString);
            return utf8.GetString(encodedBytes);
        }


        //字符串转UTF8 数组
        public static byte[] ToUTF8Bytes(this string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();
            return utf8.GetBytes(unicodeString);
        }
    }
}
