using System.Net.NetworkInformation;

namespace FenbeDor.IVUS.Core.Helpers
{
    /// <summary>
    /// 网络状态
    /// </summary>
    public static class NetworkChangeHelper
    {
        /// <summary>
        /// 有非回环网卡处于连接状态时为 true
        /// </summary>
        public static bool NetState()
        {
            // This only reports that a link is up, not that any server can be reached.
            return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
        }
    }
}
