namespace TIM
{
    /// <summary>
    /// 会诊信令：作为自定义消息的数据（JSON）收发
    /// </summary>
    public class CustomConsultationInfo
    {
        /// <summary>
        /// Sent as the Custom_Elem_Data JSON of a C2C message, so property names are the keys both
        /// peers must share.
        /// </summary>
        public string Call_Id { get; set; }
        public CallType Call_Type { get; set; }
        public CallStatus Call_Status { get; set; }
        //被邀请人
        public string[] inviteList { get; set; }
        /// <summary>
        /// uint, matching the room id type JoinRoomAsync takes.
        /// </summary>
        public uint Room_Id { get; set; }
        //设备 id
        public long[] VideoId { get; set; }
    }
}
