using System;
using System.IO;
using System.Text;

namespace TIM
{
    public class Tools
    {
        /// <summary>
        /// Returns null when the file is missing, empty or unreadable, or when deserialization
        /// throws.
        /// </summary>
        public static T GetConfigSetting<T>(string jsonPath) where T : class
        {
            try
            {
                string jsonData = GetJsonString(jsonPath);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonData);
                    return result;
                }
                else
                {
                    Console.Write("Tools.GetConfigSetting 地址:" + jsonPath + "不存在.....");
                    return default(T);
                }
            }
            catch (System.Exception exception)
            {
                Console.Write("GetSdkConfig:" + exception.Message);
                return default(T);
            }
        }

        private static string GetJsonString(string jsonPath)
        {
            string retuenStr = "";

            // A missing file gives an empty string, which the caller treats as absent.
            if (File.Exists(jsonPath))
            {
                using (StreamReader reader = new StreamReader(jsonPath))
                {
                    retuenStr = reader.ReadToEnd();
                }
            }
            else
            {
                Console.Write("Tools.GetJsonString 地址:" + jsonPath + "不存在.....");
                return "";
            }
            return retuenStr;

        }


        /// <summary>
        /// A null input gives null rather than an empty array.
        /// </summary>
        public static byte[] DefaultStringToUtf8Byte(string strUnicode)
        {
            if (strUnicode == null) return null;

            return Encoding.UTF8.GetBytes(strUnicode);
        }

        public static string GetUTF8String(string str)
        {
            //支持中文
            byte[] b = System.Text.Encoding.Default.GetBytes(str);//GetBytes()是为了满足字符的不同国别编写方式，相当于一个缓冲
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>
        /// Reads the bytes up to the first zero as a C-style string, e.g. bytes {0x41,0x42,0,0x43}
        /// give "AB"; with no zero the whole array is used.
        /// </summary>
        public static string Utf8ByteToDefaultString(byte[] byteUtf8)
        {
            int length = byteUtf8.Length;
            for (int i = 0; i < byteUtf8.Length; i++)
            {
                if (byteUtf8[i] == 0)
                {
                    length = i++;
                    break;
                }
            }
            // Converts the UTF-8 bytes to the platform default encoding before decoding.
            byte[] _fByte = Encoding.Convert(Encoding.UTF8, Encoding.Default, byteUtf8, 0, length);
            return Encoding.Default.GetString(_fByte, 0, _fByte.Length);
        }
    }
}
