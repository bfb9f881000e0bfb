using Newtonsoft.Json;

namespace TIM
{
    //消息类型
    public enum TIMElemType
    {
        /// <summary>
        /// The numeric values are part of the contract with the messaging SDK, so the order must
        /// not change.
        /// </summary>
        kTIMElem_Text = 0,
        kTIMElem_Image = 1,
        kTIMElem_Sound = 2,
        kTIMElem_Custom = 3,
        kTIMElem_File = 4,
        kTIMElem_GroupTips = 5,
        kTIMElem_Face = 6,
        kTIMElem_Location = 7,
        kTIMElem_GroupReport = 8,
        kTIMElem_Video = 9,
        kTIMElem_FriendChange = 10,
        kTIMElem_ProfileChange = 11,
    }
}
