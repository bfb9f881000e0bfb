using FenbeDor.IVUS.Client;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Shell
{
    /// <summary>Timestamps of the pendency list (job 5) on a machine outside UTC.</summary>
    public class DateTimeCoreTests
    {
        [Fact]
        public void Timestamp_counts_utc_seconds_and_reads_back_as_local_time()
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            // A zone outside UTC makes any mix-up of local and UTC time miss the ±2 s window by
            // hours.
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            // TimeZoneInfo caches the local zone. Clearing it makes TZ take effect, and the
            // finally block clears it again after restoring.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var stamp = DateTimeCore.GetTimeStamp();
                Assert.InRange(stamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);
                Assert.InRange((DateTimeCore.GetDateTimeByTimeStamp(stamp) - DateTime.Now).TotalSeconds, -2, 2);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
