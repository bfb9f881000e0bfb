using System.Collections.Generic;
using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// 好友资料获取成功
    /// </summary>
    public class AddFriendSuccessMsg : IMessenger
    {
        public List<UserProfileInfoEntity> Users { get; set; }

        /// <summary>
        /// Keeps the given list itself, so later changes to it are visible to receivers.
        /// </summary>
        public AddFriendSuccessMsg(List<UserProfileInfoEntity> users)
        {
            Users = users;
        }
    }
}
