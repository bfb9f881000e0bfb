namespace TIM
{
    /// <summary>
    /// 添加好友参数
    /// </summary>
    public class FriendshipAddFriendParam
    {
        /// <summary>
        /// The whole object is serialized for AddFriend, so property names are the request keys.
        /// </summary>
        public FriendshipAddFriendParam(string identifier, string remark, string addWording)
        {
            Identifier = identifier;
            Remark = remark;
            AddWording = addWording;
        }

        public string Identifier { get; set; }
        public string Remark { get; set; }
        public string AddWording { get; set; }
        /// <summary>
        /// Not set by the constructor, so it defaults to FriendTypeBoth, the enum's 0 value.
        /// </summary>
        public TIMFriendType FriendType { get; set; }
    }
}
