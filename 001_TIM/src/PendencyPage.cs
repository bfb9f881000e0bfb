using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 好友申请分页
    /// </summary>
    public class PendencyPage
    {
        public List<FriendAddPendencyInfo> Pendency_Page_Pendency_Info_Array { get; set; }
    }

    //好友申请
    public class FriendAddPendencyInfo
    {
        public int InfoType { get; set; }
        /// <summary>
        /// Property names, spelling included, are the keys matched in the SDK JSON; renaming one
        /// leaves it unset.
        /// </summary>
        public string InfoIdenitifer { get; set; }
        public string InfoNickName { get; set; }
        public string InfoAddSource { get; set; }
        public string InfoAddWording { get; set; }
        //申请时间（秒）
        public long InfoAddTime { get; set; }
    }
}
