namespace FenbeDor.IVUS.ApiServices
{
    public interface IConduitRepository
    {
        Task<ApiResult<MeetUpTrace>> CreateRoomAsync(long userId, long deviceUserId, long roomId, long deviceId);
        Task<ApiResult<MeetUpTrace>> JoinRoomAsync(uint roomId);
        Task<ApiResult<bool>> DestoryRoomAsync(long meetupId);
        /// <summary>结束异常退出未关闭的会议，时长取本地记录</summary>
        Task<ApiResult<bool>> CloseErrorMeet(long meetupId, int totalTime);
        Task<ApiResult<PagedResult<MeetRecord>>> GetConRecordAsync(int skipCount, int maxResultCount);
    }

    /// <summary>
    /// 远程协助房间（会议）接口
    /// </summary>
    public class ConduitRepository : IConduitRepository
    {
        private readonly ApiClient _api;

        public ConduitRepository(ApiClient api) => _api = api;

        public Task<ApiResult<MeetUpTrace>> CreateRoomAsync(long userId, long deviceUserId, long roomId, long deviceId) =>
            _api.PostAsync<MeetUpTrace>("api/conduit/create", new { userId, deviceUserId, roomId, deviceId });

        /// <summary>
        /// uint room id, matching CustomConsultationInfo.Room_Id; CreateRoomAsync takes it as long.
        /// </summary>
        public Task<ApiResult<MeetUpTrace>> JoinRoomAsync(uint roomId) => _api.PostAsync<MeetUpTrace>("api/conduit/join", new { roomId });

        public Task<ApiResult<bool>> DestoryRoomAsync(long meetupId) => _api.PostAsync<bool>("api/conduit/destroy", new { meetupId });

        /// <summary>
        /// totalTime is in seconds, as in LocalMeetRecord.TotalTime.
        /// </summary>
        public Task<ApiResult<bool>> CloseErrorMeet(long meetupId, int totalTime) =>
            _api.PostAsync<bool>("api/conduit/close-error", new { meetupId, totalTime });

        public Task<ApiResult<PagedResult<MeetRecord>>> GetConRecordAsync(int skipCount, int maxResultCount) =>
            _api.GetAsync<PagedResult<MeetRecord>>($"api/conduit/records?skip={skipCount}&max={maxResultCount}");
    }
}
