using Newtonsoft.Json;

namespace TIM
{
    public static class JsonExtension
    {
        /// <summary>
        /// 序列化成字符串
        /// </summary>
        public static string ToJsonString<T>(this T t)
        {
            return JsonConvert.SerializeObject(t);
        }

        /// <summary>
        /// 序列化成字符串
        /// </summary>
        public static string ToJsonString(this object t)
        {
            return JsonConvert.SerializeObject(t);
        }

        /// <summary>
        /// 反序列化成对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T StringToObject<T>(this string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
