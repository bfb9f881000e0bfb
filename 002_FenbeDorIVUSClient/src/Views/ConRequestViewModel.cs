/*
 * Backs the incoming call-request window: it resolves the caller's display name, rings while the
 * view is shown, and records whether the call was accepted, rejected or missed before closing.
 * Loading the view starts a looping ring and a one-second timer, and deactivation stops both.
 * Whether the window closes through a user answer in HandleRequestAsync or through the timeout,
 * the sound and the timer are stopped.
 */
using FenbeDor.IVUS.Client.Common;
using FenbeDor.IVUS.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using System.Windows;
using Timer = System.Timers.Timer;

namespace FenbeDor.IVUS.Client.Views
{
    public class ConRequestViewModel : Caliburn.Micro.Screen, ITransientDependency
    {
        private CallNotConnectedType callNotConnectedType;
        public CallNotConnectedType CallNotConnectedType
        {
            get { return callNotConnectedType; }
            private set
            {
                if (callNotConnectedType == value)
                    return;

                callNotConnectedType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CallNotConnectedType)));
            }
        }

        private readonly WavSoundPlayService _wavSoundPlayService;
        private readonly CacheAccessor _cacheAccessor;
        public ConRequestViewModel(WavSoundPlayService wavSoundPlayService,
            CacheAccessor cacheAccessor)
        {
            _wavSoundPlayService = wavSoundPlayService;
            _cacheAccessor = cacheAccessor;
        }

        protected override void OnViewLoaded(object view)
        {
            StartAutoHangupTimer();

            base.OnViewLoaded(view);
        }
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            StopAutoHangupTimer();

            return base.OnDeactivateAsync(close, cancellationToken);
        }

        public void InitCallerInfo(string owner)
        {
            // Uses the nickname of the cached friend whose identifier matches the owner; if there
            // is no match, or the friend list is null, the raw owner string is used.
            DisplayName = _cacheAccessor.AllFriends?.FirstOrDefault(t => t.Idenitifer == owner)?.GetNickName() ?? owner;
        }
        
        public async Task HandleRequestAsync(bool flag)
        {
            // Set before closing so the outcome is already recorded when the window closes.
            CallNotConnectedType = flag ? CallNotConnectedType.Accepted : CallNotConnectedType.Rejected;

            await TryCloseAsync();
        }

        /// <summary>
        /// 自动挂断计时器，50秒未操作，则视为挂断
        /// </summary>
        Timer _timeoutAutoHangupTimer;
        int _timeoutAutoHangupTimerCount;
        void StartAutoHangupTimer()
        {
            _wavSoundPlayService.PlayLooping(Resources.Ring);

            _timeoutAutoHangupTimer = new Timer();
            _timeoutAutoHangupTimer.Interval = 1000;
            _timeoutAutoHangupTimer.Elapsed += async (s, e) =>
            {
                // Elapsed fires on a thread-pool thread; ticks 1 to 50 return early, so the 51st
                // tick, about 51 seconds after start, marks the call missed.
                _timeoutAutoHangupTimerCount++;
                if (_timeoutAutoHangupTimerCount <= 50)
                {
                    return;
                }
                // 50秒后自动取消

                CallNotConnectedType = CallNotConnectedType.Missed;

                _timeoutAutoHangupTimerCount = 0;

                await TryCloseAsync();
            };
            _timeoutAutoHangupTimer.Start();
        }
        void StopAutoHangupTimer()
        {
            // Resetting the count lets a later start begin from zero; the null-conditional calls
            // do nothing if the timer was never started.
            _timeoutAutoHangupTimerCount = 0;
            _wavSoundPlayService?.Stop();
            _timeoutAutoHangupTimer?.Stop();
            _timeoutAutoHangupTimer?.Dispose();
            _timeoutAutoHangupTimer = null;
        }
    }
}
