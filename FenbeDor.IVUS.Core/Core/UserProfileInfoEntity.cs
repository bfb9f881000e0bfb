namespace FenbeDor.IVUS.Core
{
    /// <summary>
    /// TIM 好友/用户资料
    /// </summary>
    public class UserProfileInfoEntity
    {
        public string Idenitifer { get; set; }
        public string NickName { get; set; }
        public string RemarkName { get; set; }
        public string FaceUrl { get; set; }
        public string Signature { get; set; }
        public string AddSource { get; set; }
        public ulong AddTime { get; set; }
        public string AddWording { get; set; }
        public bool IsAuthen { get; set; }
        public bool IsStar { get; set; }
        public bool IsDiagnose { get; set; }
        public double Weight { get; set; }
        public string Hospital { get; set; }
        public int ProfileGender { get; set; }
        public int Permission { get; set; }
        public string Location { get; set; }
        public uint Language { get; set; }
        public uint Birthday { get; set; }
        public uint Level { get; set; }
        public uint Role { get; set; }

        /// <summary>
        /// 显示名：备注名，否则昵称，否则标识
        /// </summary>
        public string GetNickName()
        {
            // Null and "" both count as absent. For example, RemarkName "" with NickName "nick"
            // gives "nick".
            if (!string.IsNullOrEmpty(RemarkName))
                return RemarkName;
            if (!string.IsNullOrEmpty(NickName))
                return NickName;
            // This is the final fallback and is returned even when it is null or empty, so callers
            // may get either.
            return Idenitifer;
        }
    }

    /// <summary>
    /// TIM 好友申请
    /// </summary>
    public class UserProfileRequestEntity
    {
        public int InfoType { get; set; }
        public string Idenitifer { get; set; }
        public string RemarkName { get; set; }
        public string AddSource { get; set; }
        public string AddWording { get; set; }
        public string AddTime { get; set; }
    }
}
