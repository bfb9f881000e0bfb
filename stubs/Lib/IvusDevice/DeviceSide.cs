// 替身：导管室 IVUS 设备在会话中的一侧（设备本身不重建）。发给设备标识（本进程没有人以它登录）的邀请，
// 即 Call_Status 为 DIALING 的 TIM 自定义消息，让该标识进入邀请里的 Room_Id；TRTC 替身据此回调 onRemoteUserEnterRoom。
// 设备的其余部分（加入 SignalR 房间、发 offer、接收 HID 包）由 stubs/Server 的集线器替代，画面由 WebRTC 替身给出空白帧。
// Stand-in for the IVUS device's side of a session (a device, not rebuilt): an invitation (a TIM custom message with
// Call_Status DIALING) sent to an identifier nobody in this process is logged in as makes that identifier enter the
// invitation's Room_Id in the TRTC stand-in.
using ManageLiteAV;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IvusDevice
{
    internal static class DeviceSide
    {
        // 与 TIM 模型一致的取值：元素类型 自定义，呼叫状态 正在呼叫
        private const int ElemCustom = 3, CallDialing = 1;

        /// <summary>设备收到一条单聊消息：其中的邀请让设备进入邀请的房间</summary>
        internal static void Receive(string identifier, JObject message)
        {
            foreach (var elem in message["Message_Elem_Array"] ?? new JArray())
            {
                if (elem.Value<int?>("Elem_Type") != ElemCustom) continue;
                JObject info;
                try
                {
                    info = JToken.Parse(elem.Value<string>("Custom_Elem_Data") ?? "") as JObject;
                }
                catch (JsonException)
                {
                    continue;
                }
                if (info?.Value<int?>("Call_Status") == CallDialing && info.Value<uint?>("Room_Id") is uint roomId)
                    ((TRTCCloudEngine)ITRTCCloud.getTRTCShareInstance()).RemoteUserEnter(roomId, identifier);
            }
        }
    }
}
