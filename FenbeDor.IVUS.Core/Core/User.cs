namespace FenbeDor.IVUS.Core
{
    /// <summary>
    /// 当前登录用户（单例）
    /// </summary>
    public class User
    {
        public long? UserId { get; set; }
        public string TimIdentifier { get; set; }
        public string NickName { get; set; }
        public string Mobile { get; set; }
        public string Avatar { get; set; }
        public int? UserType { get; set; }
        public long? DeptId { get; set; }
        public string Remark { get; set; }

        /// <summary>
        /// 用接口返回的用户信息刷新
        /// </summary>
        public void Update(UserInfo info)
        {
            // Every field is copied, including nulls, so a field missing from the response clears
            // the stored value.
            UserId = info.UserId;
            TimIdentifier = info.TimIdentifier;
            NickName = info.NickName;
            Mobile = info.Mobile;
            Avatar = info.Avatar;
            UserType = info.UserType;
            DeptId = info.DeptId;
            Remark = info.Remark;
        }
    }

    /// <summary>
    /// 用户信息（GetSelfInfo / ModifyUserInfo 的返回数据）
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Mirrors User field by field. A new field must also be added to User.Update, or it is
        /// dropped.
        /// </summary>
        public long? UserId { get; set; }
        public string TimIdentifier { get; set; }
        public string NickName { get; set; }
        public string Mobile { get; set; }
        public string Avatar { get; set; }
        public int? UserType { get; set; }
        public long? DeptId { get; set; }
        public string Remark { get; set; }
    }
}
