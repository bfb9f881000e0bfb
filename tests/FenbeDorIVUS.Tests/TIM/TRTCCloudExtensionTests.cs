using ManageLiteAV;
using TIM;
using Xunit;

namespace FenbeDorIVUS.Tests
{
    public class TRTCCloudExtensionTests
    {
        /// <summary>
        /// Shared singleton; every test case sets its own callback action.
        /// </summary>
        private readonly TRTCCloudExtension trtc = TRTCCloudExtension.Instance;

        [Theory]
        [InlineData(0)]
        public void GetAudioDevices_PutsSystemDefaultFirst(int deviceType)
        {
            var first = trtc.GetAudioDevices(deviceType)[0];

            // The system default entry is listed first and has a null device ID.
            Assert.Equal(("系统默认", null), (first.Name, first.DeviceId));
        }

        [Theory]
        [InlineData(TRTCQuality.TRTCQuality_Vbad, 0)]
        [InlineData(TRTCQuality.TRTCQuality_Poor, 1)]
        [InlineData(TRTCQuality.TRTCQuality_Excellent, 2)]
        public async Task OnNetworkQuality_MapsToThreeLevels(TRTCQuality quality, int level)
        {
            var got = new TaskCompletionSource<int>();
            // SetResult throws on a second call, so one quality report must raise exactly one
            // level.
            trtc.OnNetworkQualityCallAction = got.SetResult;

            // The callback is invoked directly, with no remote users and a count of 0.
            trtc.onNetworkQuality(new TRTCQualityInfo { quality = quality }, Array.Empty<TRTCQualityInfo>(), 0);

            Assert.Equal(level, await got.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }
    }
}
