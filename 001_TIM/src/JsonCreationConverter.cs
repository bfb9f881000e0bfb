using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;//引用对json进行序列化的命名空间（必须先通过NuGet下载）

namespace TIM
{
    /// <summary>
    /// Base for polymorphic reading: the subclass picks the concrete type from the loaded JSON,
    /// then the serializer fills it in.
    /// </summary>
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        /// <summary>
        /// //创建反序列化实例的方法
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="jObject"></param>
        /// <returns></returns>
        protected abstract T Create(Type objectType, JObject jObject);

        /// <summary>
        /// //是否可以写入
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// //是否可以转换对象类型
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            // Applies to T and every type derived from it.
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// //重写ReadJson，当返回对象到客户端时，传进来的是json对象
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives null without calling Create.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // The whole object is buffered so Create can inspect fields before population.
            JObject jObject = JObject.Load(reader);
            //目标对象
            T target = Create(objectType, jObject);//在子类中实现
            // Population uses the same serializer settings; Create must return a non-null
            // instance.
            serializer.Populate(jObject.CreateReader(), target);//把目标对象和原始json对象序列化，生成我们需要的目标对象。
            return target;
        }

        /// <summary>
        /// //不支持写入
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Never reached while CanWrite is false, since writing falls back to default
            // serialization.
            throw new NotImplementedException();
        }
    }

}
