using System;
using Newtonsoft.Json.Linq;

namespace TIM
{
    /// <summary>
    /// 按 Elem_Type 创建消息元素：自定义、关系链变更各有子类，其它类型为 Elem。
    /// </summary>
    public class ElemConverter : JsonCreationConverter<Elem>
    {
        protected override Elem Create(Type objectType, JObject jObject)
        {
            // A missing Elem_Type gives null here, which matches no case and falls to a plain
            // Elem.
            switch (jObject["Elem_Type"]?.ToObject<TIMElemType>())
            {
                case TIMElemType.kTIMElem_Custom:
                    return new CustomElem();
                case TIMElemType.kTIMElem_FriendChange:
                    return new FriendChangeElem();
                default:
                    return new Elem();
            }
        }
    }
}
