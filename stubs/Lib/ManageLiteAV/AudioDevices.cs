// 替身：TRTC 音视频 SDK 的设备枚举。Windows 上取 winmm 的波形设备，Linux 上读 /proc/asound/pcm，其它系统为空列表。
// Stand-in for the TRTC SDK's audio device enumeration: the machine's devices (winmm on Windows, ALSA's list on Linux).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ManageLiteAV
{
    internal static class AudioDevices
    {
        /// <summary>capture 为 true 取麦克风，否则取扬声器；元素为（设备 id，设备名）</summary>
        public static List<(string Id, string Name)> List(bool capture)
        {
            var result = new List<(string Id, string Name)>();
            if (OperatingSystem.IsWindows())
            {
                uint count = capture ? waveInGetNumDevs() : waveOutGetNumDevs();
                for (uint i = 0; i < count; i++)
                {
                    var caps = new WaveCaps();
                    int rc = capture
                        ? waveInGetDevCapsW((UIntPtr)i, ref caps, (uint)Marshal.SizeOf<WaveCaps>())
                        : waveOutGetDevCapsW((UIntPtr)i, ref caps, (uint)Marshal.SizeOf<WaveCaps>());
                    if (rc == 0) result.Add((caps.Name, caps.Name));
                }
            }
            else if (File.Exists("/proc/asound/pcm"))
            {
                // 行如 "00-01: Name : Name : playback 1 : capture 1"
                foreach (var line in File.ReadAllLines("/proc/asound/pcm"))
                {
                    var parts = line.Split(':');
                    var card = parts[0].Split('-');
                    if (card.Length != 2 || !parts.Skip(3).Any(p => p.Trim().StartsWith(capture ? "capture" : "playback"))) continue;
                    result.Add(($"hw:{int.Parse(card[0])},{int.Parse(card[1])}", parts[1].Trim()));
                }
            }
            return result;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WaveCaps
        {
            public ushort Mid, Pid;
            public uint DriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
            public uint Formats;
            public ushort Channels, Reserved;
            public uint Support;
        }

        [DllImport("winmm.dll")] private static extern uint waveInGetNumDevs();
        [DllImport("winmm.dll")] private static extern uint waveOutGetNumDevs();
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)] private static extern int waveInGetDevCapsW(UIntPtr id, ref WaveCaps caps, uint size);
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)] private static extern int waveOutGetDevCapsW(UIntPtr id, ref WaveCaps caps, uint size);
    }
}
