using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 消息（属性名即 SDK JSON 的键）；元素按类型读成 CustomElem、FriendChangeElem 等。
    /// </summary>
    public class Message
    {
        /// <summary>
        /// On send only this array is filled; the conversation comes from SendMessage's arguments.
        /// </summary>
        public List<Elem> Message_Elem_Array { get; set; }

        public string Message_Conv_Id { get; set; }

        public TIMConvType Message_Conv_Type { get; set; }

        //服务器时间（秒）
        public ulong Message_Server_Time { get; set; }

        public bool Message_Is_From_Self { get; set; }

        public UserProfile Message_Sender_Profile { get; set; }
    }
}
