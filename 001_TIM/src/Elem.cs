using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 消息元素；由 ElemConverter 按 Elem_Type 读成对应的子类。
    /// </summary>
    [JsonConverter(typeof(ElemConverter))]
    public class Elem
    {
        /// <summary>
        /// Decides the subclass ElemConverter creates; a new subclass needs a matching case there.
        /// </summary>
        public TIMElemType Elem_Type { get; set; }
    }

    //自定义消息元素
    public class CustomElem : Elem
    {
        public string Custom_Elem_Data { get; set; }
    }

    //关系链变更元素
    public class FriendChangeElem : Elem
    {
        public TIMFriendChangeType Friend_Change_Elem_Change_Type { get; set; }

        public string[] Friend_Change_Elem_Friend_Add_Identifier_Array { get; set; }

        public string[] Friend_Change_Elem_Friend_Del_Identifier_Array { get; set; }

        /// <summary>
        /// Left as object so any profile-update JSON shape deserializes without a typed model.
        /// </summary>
        public object Friend_Change_Elem_Friend_Profile_Update_Item_Array { get; set; }
    }
}
