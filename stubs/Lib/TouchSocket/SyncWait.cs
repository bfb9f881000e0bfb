// Stand-in for the TouchSocket package (TouchSocket.Core): waits on an asynchronous socket call for the synchronous API.
namespace TouchSocket.Core
{
    internal static class SyncWait
    {
        /// <summary>
        /// 等待异步操作完成，超过 timeout 毫秒即取消（抛出 OperationCanceledException）
        /// </summary>
        public static void Run(Func<CancellationToken, Task> work, int timeout)
        {
            using var cts = new CancellationTokenSource(timeout);
            work(cts.Token).GetAwaiter().GetResult();
        }
    }
}
