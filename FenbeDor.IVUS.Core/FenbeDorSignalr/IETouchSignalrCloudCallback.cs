namespace FenbeDorSignalr
{
    /// <summary>
    /// 集线器消息回调：每个成员由同名的集线器消息触发
    /// </summary>
    public interface IETouchSignalrCloudCallback
    {
        /// <summary>
        /// Renaming a member changes which hub message it listens to, because registration uses
        /// nameof.
        /// </summary>
        Task ReceiveResultAsync(DORESULT result);
        Task ReceiveResultCallBack(DORESULT result);
        Task OnReceiveDestroyRoomCallBack();
        Task OnReceiveInviteJoinRoomCallBack(string userId);
        Task OnUserLeaveRoomCallBack(string userId);
        Task OnUserJoinRoomCallBack(string userId);
        /// <summary>
        /// Has no argument. The SDK keeps the device sno from the message itself.
        /// </summary>
        Task OnSelfJoinRoomCallBack();
        Task OnCreateRoomCallBack(bool res);
        Task OnReceiveHidCommandAsync(byte[] datas);
        Task ReceiveGetDeviceListAsync(string[] devices);
        Task ReceiveRebootAsync();
        Task ReceiveRestartServerAsync();
        Task ReceiveDevicePortAsync(string[] comPorts);
    }
}
