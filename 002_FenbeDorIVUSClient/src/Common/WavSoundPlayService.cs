/*
 * Plays WAV sounds through one lazily created SoundPlayer, shared by the whole app as a singleton.
 * A looping sound takes priority: while it plays, PlayWav calls are ignored until Stop clears the
 * loop flag.
 */
using System;
using System.IO;
using System.Media;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Common
{
    public class WavSoundPlayService : ISingletonDependency
    {
        private SoundPlayer _player;
        private bool _isLooping;

        //定义一个object作为线程锁使用。

        // 首次播放时才创建（SoundPlayer 只能在 Windows 上创建）
        private SoundPlayer _soundPlayer => _player ??= new SoundPlayer();
        private static readonly Object _padlock = new Object();
        public void PlayLooping(string path)
        {
            // A player that already has a location is stopped before the new source is set, which
            // replaces any sound already playing.
            if (!string.IsNullOrEmpty(_soundPlayer.SoundLocation))
            {
                _soundPlayer.Stop();
            }

            _soundPlayer.SoundLocation = path;
            _soundPlayer.PlayLooping();
            _isLooping = true;
        }
        public void PlayLooping(Stream stream)
        {
            if (_soundPlayer.Stream != null)
            {
                _soundPlayer.Stop();
            }

            _soundPlayer.Stream = stream;
            _soundPlayer.PlayLooping();
            _isLooping = true;
        }
        public void PlayWav(string path)
        {
            if (!_isLooping)
            {
                _soundPlayer.SoundLocation = path;
                _soundPlayer.Play();
            }
        }
        public void PlayWav(Stream stream)
        {
            if (!_isLooping)
            {
                _soundPlayer.Stream = stream;
                _soundPlayer.Play();
            }
        }

        public void Stop()
        {
            // Reads _player directly, so calling Stop before any playback does not create a
            // SoundPlayer.
            if (_player != null && (!string.IsNullOrEmpty(_player.SoundLocation) || _player.Stream != null))
            {
                _soundPlayer.Stop();
            }

            // Clears the loop flag even when nothing was playing, so PlayWav works again
            // afterwards.
            _isLooping = false;
        }
    }
}
