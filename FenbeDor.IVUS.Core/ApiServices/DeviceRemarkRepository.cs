namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 设备的本地备注，Id 为 "userId|deviceId"
    /// </summary>
    public class LocalDeviceRemark
    {
        public string Id { get; set; }
        public long UserId { get; set; }
        public long DeviceId { get; set; }
        public string Remark { get; set; }
    }

    public interface IDeviceRemarkRepository
    {
        Task<IEnumerable<LocalDeviceRemark>> GetRemarkList(long userId);
        /// <summary>保存备注，Id 相同的替换</summary>
        Task Add(LocalDeviceRemark remark);
    }

    public class DeviceRemarkRepository : IDeviceRemarkRepository
    {
        private readonly LiteDB.ILiteCollection<LocalDeviceRemark> _remarks;

        public DeviceRemarkRepository(LocalDatabase db) => _remarks = db.Database.GetCollection<LocalDeviceRemark>("device_remarks");

        public Task<IEnumerable<LocalDeviceRemark>> GetRemarkList(long userId) =>
            Task.FromResult<IEnumerable<LocalDeviceRemark>>(_remarks.Find(x => x.UserId == userId).ToList());

        public Task Add(LocalDeviceRemark remark)
        {
            // LiteDB uses Id as the document key, so a remark with the same "userId|deviceId" is
            // replaced.
            _remarks.Upsert(remark);
            return Task.CompletedTask;
        }
    }
}
