using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 用户资料（属性名即 SDK JSON 的键）
    /// </summary>
    public class UserProfile
    {
        public string User_Profile_Identifier { get; set; }
        public string User_Profile_Nick_Name { get; set; }
        public string User_Profile_Face_Url { get; set; }
        public string User_Profile_Self_Signature { get; set; }
        /// <summary>
        /// Gender, permission and the uint fields hold SDK numeric codes as received; nothing maps
        /// them here.
        /// </summary>
        public int User_Profile_Gender { get; set; }
        public int User_Profile_Add_Permission { get; set; }
        public string User_Profile_Location { get; set; }
        public uint User_Profile_Language { get; set; }
        public uint User_Profile_Birthday { get; set; }
        public uint User_Profile_Level { get; set; }
        public uint User_Profile_Role { get; set; }
        /// <summary>
        /// Stays null when the SDK JSON omits the key, so check before iterating.
        /// </summary>
        public List<UserProfileCustemStringInfo> User_Profile_Custom_String_Array { get; set; }
    }

    //自定义资料字段
    public class UserProfileCustemStringInfo
    {
        public string User_Profile_Custom_String_Info_Key { get; set; }
        public string User_Profile_Custom_String_Info_Value { get; set; }
    }
}
