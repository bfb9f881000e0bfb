// 替身：IM SDK 的原生 C 接口（TImSdkService 调用的部分）及其背后的 IM 云。
// Stand-in for the IM SDK's native C API as TImSdkService calls it: JSON strings in, a callback with code, desc and
// JSON out, events as JSON, all called back in order on the SDK's own thread. Plain in-process IM cloud: login
// succeeds for any identifier, and a newer login of the identifier logged in ends the older session, which hears
// kicked-offline; profiles, friends and pendencies come from what this process was given (added friends are kept); a
// message sent to an identifier logged in within this process reaches that identifier's receive callback, one sent to
// any other identifier goes to the device stand-in (IvusDevice); nothing leaves the process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ImSDK
{
    /// <summary>接口结果回调：code 为 0 表示成功，json 为结果数据（没有时为空串）</summary>
    public delegate void ImCallback(int code, string desc, string json);

    public static class ImSdkApi
    {
        public const int Ok = 0, ErrParam = 1, ErrNotInit = 2, ErrNotLogin = 3;
        private static readonly string[] Descs = { "", "invalid parameter", "sdk not initialised", "not logged in" };

        // 与 TIM 模型一致的取值：会话事件 新增/更新，会话类型 单聊/系统，元素类型 关系链变更，变更类型 加好友
        private const int ConvAdd = 0, ConvUpdate = 2, ConvC2C = 1, ConvSystem = 3, ElemFriendChange = 10, FriendChangeAdd = 0;

        private static readonly object sync = new object();
        private static readonly BlockingCollection<Action> calls = new BlockingCollection<Action>();
        private static readonly List<Friend> friends = new List<Friend>();
        private static readonly List<Pendency> pendencies = new List<Pendency>();
        private static readonly List<Conv> convs = new List<Conv>();
        private static bool inited, logToConsole;
        private static string self;
        private static ulong seq;
        private static Action<string> onNewMessages;
        private static Action<int, string> onConvEvent;
        private static Action onKickedOffline, onUserSigExpired;

        private record Friend(string Owner, string Id, string Remark, string Wording, long Time);
        private record Pendency(string From, string To, string Wording, long Time, ulong Seq);
        private class Conv { public string Owner, Id; public int Unread; }

        static ImSdkApi()
        {
            // SDK 的回调线程：按调用顺序逐个回调
            new Thread(() => { foreach (var call in calls.GetConsumingEnumerable()) call(); }) { IsBackground = true, Name = "ImSDK" }.Start();
        }

        public static string GetVersion() => typeof(ImSdkApi).Assembly.GetName().Version?.ToString();

        /// <summary>初始化；应用 id 为 0 或配置不是 JSON 对象时失败</summary>
        public static int Init(ulong sdkAppId, string sdkConfigJson)
        {
            if (sdkAppId == 0 || Parse(sdkConfigJson) == null) return ErrParam;
            lock (sync) inited = true;
            return Ok;
        }

        public static int Uninit()
        {
            lock (sync) (inited, self, onNewMessages, onConvEvent, onKickedOffline, onUserSigExpired) = (false, null, null, null, null, null);
            return Ok;
        }

        /// <summary>新消息事件：参数为消息数组的 JSON</summary>
        public static void SetNewMessageCallback(Action<string> callback)
        {
            lock (sync) onNewMessages = callback;
        }

        /// <summary>会话事件：参数为事件类型和会话数组的 JSON</summary>
        public static void SetConvEventCallback(Action<int, string> callback)
        {
            lock (sync) onConvEvent = callback;
        }

        /// <summary>被踢下线事件：同一标识在别处登录</summary>
        public static void SetKickedOfflineCallback(Action callback)
        {
            lock (sync) onKickedOffline = callback;
        }

        /// <summary>签名过期事件（替身不校验签名，不会过期）</summary>
        public static void SetUserSigExpiredCallback(Action callback)
        {
            lock (sync) onUserSigExpired = callback;
        }

        /// <summary>全局配置；用到 kTIMSetConfigIsLogOutputConsole（调用日志输出到控制台）</summary>
        public static int SetConfig(string configJson, ImCallback cb)
        {
            var config = Parse(configJson);
            lock (sync)
            {
                if (config != null) logToConsole = config.Value<bool?>("kTIMSetConfigIsLogOutputConsole") ?? false;
                return Reply(cb, config == null ? ErrParam : Ok, null);
            }
        }

        /// <summary>任何标识都能登录，签名不校验；已登录的标识再次登录时，先前的会话先收到被踢下线</summary>
        public static int Login(string identifier, string userSig, ImCallback cb)
        {
            lock (sync)
            {
                int code = !inited ? ErrNotInit : string.IsNullOrEmpty(identifier) ? ErrParam : Ok;
                var kicked = code == Ok && self == identifier ? onKickedOffline : null;
                if (kicked != null) calls.Add(kicked);
                if (code == Ok) self = identifier;
                return Reply(cb, code, null);
            }
        }

        public static int Logout(ImCallback cb) => Run(cb, () =>
        {
            self = null;
            return (Ok, null);
        });

        /// <summary>参数 {"Identifier_Array":[...]}；资料只有标识（本进程没有得到其它资料）</summary>
        public static int GetUserProfiles(string paramJson, ImCallback cb) => Run(cb, () =>
        {
            var ids = Parse(paramJson)?["Identifier_Array"]?.ToObject<string[]>();
            return ids == null ? (ErrParam, null) : (Ok, ids.Select(Profile).ToList());
        });

        public static int GetConvList(ImCallback cb) => Run(cb, () => (Ok, convs.Where(c => c.Owner == self).Select(ConvJson).ToList()));

        public static int GetFriendList(ImCallback cb) => Run(cb, () => (Ok, friends.Where(f => f.Owner == self).Select(f => new
        {
            Friend_Profile_Identifier = f.Id,
            Friend_Profile_Remark = f.Remark,
            Friend_Profile_Add_Wording = f.Wording,
            Friend_Profile_Add_Time = f.Time,
            Friend_Profile_User_Profile = Profile(f.Id)
        }).ToList()));

        /// <summary>参数 {"Start_Seq":n,"Pendency_Type":t}；t 为 0 取别人加我的，否则取我加别人的，只取序号大于 n 的</summary>
        public static int GetPendencyList(string paramJson, ImCallback cb) => Run(cb, () =>
        {
            var param = Parse(paramJson);
            if (param == null) return (ErrParam, null);
            ulong start = param.Value<ulong>("Start_Seq");
            int type = param.Value<int>("Pendency_Type");
            var items = pendencies.Where(p => (type == 0 ? p.To : p.From) == self && p.Seq > start).ToList();
            return (Ok, new
            {
                Pendency_Page_Start_Seq = start,
                Pendency_Page_Seq = items.Count > 0 ? items.Max(p => p.Seq) : start,
                Pendency_Page_Pendency_Info_Array = items.Select(p => new
                {
                    InfoType = type,
                    InfoIdenitifer = type == 0 ? p.From : p.To,
                    InfoAddWording = p.Wording,
                    InfoAddTime = p.Time
                })
            });
        });

        /// <summary>参数 {"Identifier","Remark","AddWording"}：对方进我的好友列表，我进对方的申请列表，并给我发关系链变更系统消息</summary>
        public static int AddFriend(string paramJson, ImCallback cb) => Run(cb, () =>
        {
            var param = Parse(paramJson);
            string id = param?.Value<string>("Identifier");
            if (string.IsNullOrEmpty(id) || id == self) return (ErrParam, null);
            if (!friends.Any(f => f.Owner == self && f.Id == id))
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string wording = param.Value<string>("AddWording");
                friends.Add(new Friend(self, id, param.Value<string>("Remark"), wording, now));
                pendencies.Add(new Pendency(self, id, wording, now, ++seq));
                Deliver(self, "", ConvSystem, JObject.FromObject(new
                {
                    Message_Server_Time = now,
                    Message_Elem_Array = new[]
                    {
                        new { Elem_Type = ElemFriendChange, Friend_Change_Elem_Change_Type = FriendChangeAdd, Friend_Change_Elem_Friend_Add_Identifier_Array = new[] { id } }
                    }
                }));
            }
            return (Ok, null);
        });

        /// <summary>会话未读数清零（会触发会话更新事件）；会话不存在时失败</summary>
        public static int ReportRead(string convId, int convType, string messageJson, ImCallback cb) => Run(cb, () =>
        {
            var conv = convs.FirstOrDefault(c => c.Owner == self && c.Id == convId);
            if (conv == null) return (ErrParam, null);
            Touch(self, convId, -conv.Unread);
            return (Ok, null);
        });

        /// <summary>发单聊消息：补上发送者、时间等字段后投递给对方；对方在本进程登录着才会收到</summary>
        public static int SendMessage(string convId, int convType, string messageJson, ImCallback cb) => Run(cb, () =>
        {
            var message = Parse(messageJson);
            if (message == null || string.IsNullOrEmpty(convId) || convType != ConvC2C) return (ErrParam, null);
            message["Message_Sender_Profile"] = JObject.FromObject(Profile(self));
            message["Message_Server_Time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var received = (JObject)message.DeepClone();
            received["Message_Is_From_Self"] = convId == self;
            (message["Message_Is_From_Self"], message["Message_Conv_Id"], message["Message_Conv_Type"]) = (true, convId, convType);
            Touch(self, convId, 0);
            Deliver(convId, self, ConvC2C, received);
            return (Ok, message);
        });

        private static object Profile(string id) => new { User_Profile_Identifier = id };

        private static object ConvJson(Conv c) => new { Conv_Id = c.Id, Conv_Type = ConvC2C, Conv_Unread_Num = c.Unread };

        private static JObject Parse(string json)
        {
            try
            {
                return string.IsNullOrEmpty(json) ? null : JToken.Parse(json) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        // 需要已登录的接口：锁内执行，结果交回调线程
        private static int Run(ImCallback cb, Func<(int Code, object Data)> body, [CallerMemberName] string api = "")
        {
            lock (sync)
            {
                var (code, data) = !inited ? (ErrNotInit, null) : self == null ? (ErrNotLogin, null) : body();
                return Reply(cb, code, data, api);
            }
        }

        private static int Reply(ImCallback cb, int code, object data, [CallerMemberName] string api = "")
        {
            string json = data == null ? "" : JsonConvert.SerializeObject(data);
            if (logToConsole) Console.WriteLine($"[ImSDK] {api} {self}: {code} {Descs[code]} {json}");
            if (cb != null) calls.Add(() => cb(code, Descs[code], json));
            return code;
        }

        // 收到消息：单聊记入收方会话（未读加一），收方在本进程登录着才回调新消息，否则交给设备替身
        private static void Deliver(string to, string convId, int convType, JObject message)
        {
            message["Message_Conv_Id"] = convId;
            message["Message_Conv_Type"] = convType;
            if (convType == ConvC2C) Touch(to, convId, 1);
            var handler = onNewMessages;
            string json = new JArray(message).ToString(Formatting.None);
            if (to == self && handler != null) calls.Add(() => handler(json));
            else if (to != self && convType == ConvC2C) IvusDevice.DeviceSide.Receive(to, message);
        }

        // 建立或更新会话，当前登录者的会话变化触发会话事件
        private static void Touch(string owner, string id, int unread)
        {
            var conv = convs.FirstOrDefault(c => c.Owner == owner && c.Id == id);
            bool added = conv == null;
            if (added) convs.Add(conv = new Conv { Owner = owner, Id = id });
            conv.Unread += unread;
            var handler = onConvEvent;
            string json = JsonConvert.SerializeObject(new[] { ConvJson(conv) });
            if (owner == self && handler != null) calls.Add(() => handler(added ? ConvAdd : ConvUpdate, json));
        }
    }
}
