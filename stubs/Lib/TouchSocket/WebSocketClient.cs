// Stand-in for the TouchSocket package (TouchSocket.Http.WebSockets): a WebSocket client over ClientWebSocket.
using System.Net.WebSockets;
using TouchSocket.Core;

namespace TouchSocket.Http.WebSockets
{
    /// <summary>
    /// 同步调用的 WebSocket 客户端
    /// </summary>
    public class WebSocketClient : IDisposable
    {
        private readonly ClientWebSocket _socket = new();
        private Uri _uri;

        /// <summary>
        /// 设置服务器地址（ws:// 或 wss://）
        /// </summary>
        public void Setup(string url) => _uri = new Uri(url);

        /// <summary>
        /// 连接服务器；超时或失败时抛出异常
        /// </summary>
        public void Connect(int timeout) => SyncWait.Run(token => _socket.ConnectAsync(_uri, token), timeout);

        /// <summary>
        /// 已连接时发送关闭帧并等对方确认
        /// </summary>
        public void CloseWithWS(string reason)
        {
            if (_socket.State == WebSocketState.Open)
                SyncWait.Run(token => _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, reason, token), 5000);
        }

        public void Dispose() => _socket.Dispose();
    }
}
