/*
 * Copies the nickname from a TIM UserProfile onto the shared User, keeping the old value when the
 * incoming one is null or empty.
 */
using FenbeDor.IVUS.Core;
using TIM;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// 扩展当前用户的Profile
    /// </summary>
    public static class UserProfileExten
    {
        /// <summary>
        /// 用于：刷新TIM的用户基本信息
        /// </summary>
        /// <param name="user"></param>
        /// <param name="data"></param>
        public static void Update(this User user, UserProfile data)
        {
            if (!string.IsNullOrEmpty(data.User_Profile_Nick_Name))
            {
                user.NickName = data.User_Profile_Nick_Name;
            }
        }
    }
}
