using ELab.FFMPEG;
using FenbeDor.IVUS.Core.Helpers;
using FenbeDor.Shared;
using FFmpeg.AutoGen.Abstractions;
using Xunit;

namespace FenbeDorIVUS.Tests.Core
{
    public class CoreTests
    {
        [Fact]
        public void MakeSignIsMd5Hex() =>
            Assert.Equal("e10adc3949ba59abbe56e057f20f883e", MD5Helper.MakeSign("123456"));

        // 与 ELabRemoteControlViewModel.AnyKeyDown 相同：修饰键优先，其次普通键；Reset 为全部松开
        [Fact]
        public void KeyReportThenReset()
        {
            var pack = new KeyCommandPack();
            pack.AddKey(UsbHIdVkCode.VkKeys["A"]);
            // Key A is HID usage 4 and sits in the first key slot. Reset keeps only the leading 1
            // and releases everything else.
            Assert.Equal(new byte[] { 1, 0, 0, 4, 0, 0, 0, 0, 0 }, pack.ToCommand());
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, 0 }, pack.Reset());
        }

        [Fact]
        public unsafe void ConvertsOneColourI420FrameToBgra()
        {
            const int w = 16, h = 16;
            // For a 16×16 frame, Y takes 256 bytes, U and V 64 each (a quarter), and BGRA 1024 (4
            // per pixel).
            byte[] y = Enumerable.Repeat((byte)81, w * h).ToArray(), u = Enumerable.Repeat((byte)90, w * h / 4).ToArray(),
                v = Enumerable.Repeat((byte)240, w * h / 4).ToArray(), bgra = new byte[w * h * 4];
            var size = new AVPixelSize(w, h);
            using var converter = new AVPixelFormatConverter(size, AVPixelFormat.AV_PIX_FMT_YUV420P, size, AVPixelFormat.AV_PIX_FMT_BGRA);
            fixed (byte* py = y, pu = u, pv = v, pd = bgra)
            {
                var src = new AVFrame { width = w, height = h };
                src.data[0] = py; src.data[1] = pu; src.data[2] = pv;
                // The chroma planes are half the width of the luma plane.
                src.linesize[0] = w; src.linesize[1] = w / 2; src.linesize[2] = w / 2;
                var dst = converter.Convert(src);
                // Rows of exactly w*4 = 64 bytes, without padding, let one copy of 1024 bytes take
                // the whole frame.
                Assert.Equal(w * 4, dst.linesize[0]);
                NativeMethods.RtlMoveMemory((IntPtr)pd, (IntPtr)dst.data[0], (uint)bgra.Length);
            }
            // BT.601 的纯红：B、G 近 0，R 近 255，A 255
            for (var i = 0; i < bgra.Length; i += 4)
            {
                // Small ranges allow for rounding in the conversion.
                Assert.InRange(bgra[i], 0, 2);
                Assert.InRange(bgra[i + 1], 0, 2);
                Assert.InRange(bgra[i + 2], 253, 255);
                Assert.Equal(255, bgra[i + 3]);
            }
        }
    }
}
