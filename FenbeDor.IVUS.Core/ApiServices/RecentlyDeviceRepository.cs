using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.ApiServices
{
    public interface IRecentlyDeviceRepository
    {
        /// <summary>用户最近连接的设备，最新的在前，最多 count 个</summary>
        Task<IEnumerable<RecentlyDevice>> GetRecentlyDevice(long userId, int count);
        /// <summary>记录一次连接（按 CurUserId 区分用户，每台设备一条）</summary>
        Task Add(RecentlyDevice device);
    }

    public class RecentlyDeviceRepository : IRecentlyDeviceRepository
    {
        /// <summary>存储的记录：Id 为 "userId|deviceId"，Ticks 为连接时间</summary>
        public class Entry
        {
            public string Id { get; set; }
            public long UserId { get; set; }
            public long Ticks { get; set; }
            public RecentlyDevice Device { get; set; }
        }

        private readonly LiteDB.ILiteCollection<Entry> _entries;

        public RecentlyDeviceRepository(LocalDatabase db) => _entries = db.Database.GetCollection<Entry>("recently_devices");

        public Task<IEnumerable<RecentlyDevice>> GetRecentlyDevice(long userId, int count) =>
            Task.FromResult(_entries.Query().Where(x => x.UserId == userId).OrderByDescending(x => x.Ticks).Limit(count)
                .ToList().Select(x => x.Device));

        public Task Add(RecentlyDevice device)
        {
            // CurUserId must have a value; Value throws otherwise.
            var userId = device.CurUserId.Value;
            // The same Id on reconnect replaces the entry, so each device appears once with its
            // latest UTC time.
            _entries.Upsert(new Entry { Id = $"{userId}|{device.DeviceId}", UserId = userId, Ticks = DateTime.UtcNow.Ticks, Device = device });
            return Task.CompletedTask;
        }
    }
}
