/*
 * String helpers for re-decoding text between encodings and for JSON round trips with
 * Newtonsoft.Json, each written as an extension method on string or object.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace FenbeDor.IVUS.Client
{
    public static class StringExtension
    {
        /// <summary>
        /// 将GBK转为UTF-8
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetUTF8String(this string str)
        {
            // Encodes with Encoding.Default, which is the system ANSI code page on .NET Framework
            // and UTF-8 on .NET Core, then decodes those bytes as UTF-8.
            var utf8Bytes = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(utf8Bytes);
        }
        /// <summary>   
        /// 将普通字符串转换成UTF8编码的字符串   
        /// </summary>   
        /// <param name="unicodeString">普通字符串</param>   
        /// <returns>UTF8字符串</returns>   
        public static string ToUTF8String(this string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();

            // Encoding and decoding with the same UTF-8 instance gives back equal text for
            // well-formed strings; lone surrogates come back as U+FFFD.
            Byte[] encodedBytes = utf8.GetBytes(unicodeString);
            string decodedString = utf8.GetString(encodedBytes);

            return decodedString;
        }

        /// <summary>   
        /// 将普通字符串转换成UTF8编码的字符数组   
        /// </summary>   
        /// <param name="unicodeString">普通字符串</param>   
        /// <returns>UTF8字符数组</returns>   
        public static Byte[] ToUTF8Bytes(this string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();

            Byte[] encodedBytes = utf8.GetBytes(unicodeString);

            return encodedBytes;
        }

        /// <summary>
        /// 将对象转换成json字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ToJsonString(this object data)
        {
            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// 将字符串转换为响应的实体类
        /// </summary>
        public static T ToEntityData<T>(this string data)
        {
            try
            {
                // Invalid JSON or a null input is caught, printed to the console with the data,
                // and turned into default(T): null for reference types.
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception e)
            {
                Console.WriteLine($"ToEntityData:Exception--" + e.Message + "---data:" + data);
                return default;
            }
        }
    }
}
