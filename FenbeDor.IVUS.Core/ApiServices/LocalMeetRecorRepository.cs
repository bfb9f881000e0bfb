namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 本地会议时长记录，Id 为会议 Id；会议正常结束时删除，留下的在下次启动时关闭
    /// </summary>
    public class LocalMeetRecord
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        /// <summary>通话时长（秒）</summary>
        public int TotalTime { get; set; }

        /// <summary>
        /// Kept for LiteDB, which creates records when reading them back.
        /// </summary>
        public LocalMeetRecord()
        {
        }

        public LocalMeetRecord(long meetupId, long userId, int seconds)
        {
            Id = meetupId;
            UserId = userId;
            TotalTime = seconds;
        }
    }

    public interface ILocalMeetRecorRepository
    {
        /// <summary>保存记录，同一会议的替换</summary>
        Task Add(LocalMeetRecord record);
        Task Delete(long meetupId);
    }

    public class LocalMeetRecorRepository : ILocalMeetRecorRepository
    {
        private readonly LiteDB.ILiteCollection<LocalMeetRecord> _records;

        public LocalMeetRecorRepository(LocalDatabase db) => _records = db.Database.GetCollection<LocalMeetRecord>("meet_records");

        public Task Add(LocalMeetRecord record)
        {
            // Id is the meetup id, so a later save for the same meeting overwrites its time.
            _records.Upsert(record);
            return Task.CompletedTask;
        }

        public Task Delete(long meetupId)
        {
            // Deleting an id that is not stored returns false from LiteDB and is not an error
            // here.
            _records.Delete(meetupId);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only on the class, not the interface; reached through the concrete registration.
        /// </summary>
        public Task<List<LocalMeetRecord>> GetLocalMeetRecords(long userId) => Task.FromResult(_records.Find(x => x.UserId == userId).ToList());
    }
}
