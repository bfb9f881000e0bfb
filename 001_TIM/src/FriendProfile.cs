namespace TIM
{
    /// <summary>
    /// 好友资料（属性名即 SDK JSON 的键）
    /// </summary>
    public class FriendProfile
    {
        public string Friend_Profile_Identifier { get; set; }
        public string Friend_Profile_Remark { get; set; }
        public string Friend_Profile_Add_Source { get; set; }
        public ulong Friend_Profile_Add_Time { get; set; }
        public string Friend_Profile_Add_Wording { get; set; }
        /// <summary>
        /// Stays null when the SDK JSON omits this key.
        /// </summary>
        public UserProfile Friend_Profile_User_Profile { get; set; }
    }
}
