// Stand-in for the FFmpeg bindings package: loads the native FFmpeg libraries and fills the
// FFmpeg.AutoGen.Abstractions function vectors that ELab.FFMPEG calls (and only those).
using System.Runtime.InteropServices;
using FFmpeg.AutoGen.Abstractions;

namespace FFmpeg.AutoGen.Bindings
{
    /// <summary>
    /// Binds sws_getContext/sws_scale/sws_freeContext (libswscale) and av_image_get_buffer_size/
    /// av_image_fill_arrays (libavutil). Windows: swscale-*.dll and avutil-*.dll from LibrariesPath;
    /// elsewhere the system's libswscale.so.6 and libavutil.so.57.
    /// </summary>
    public static class FFmpegLibraries
    {
        private static readonly object Gate = new();
        private static bool _bound;

        /// <summary>Windows folder of the FFmpeg DLLs (the client's ConfigPath.FFmpegPath by default).</summary>
        public static string LibrariesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "ffmpeg");

        /// <summary>Loads the libraries and assigns the vectors; later calls do nothing.</summary>
        public static void Bind()
        {
            lock (Gate)
            {
                if (_bound) return;
                var swscale = Load("swscale", 6);
                var avutil = Load("avutil", 57);
                vectors.sws_getContext = Get<vectors.sws_getContext_delegate>(swscale, "sws_getContext");
                vectors.sws_scale = Get<vectors.sws_scale_delegate>(swscale, "sws_scale");
                vectors.sws_freeContext = Get<vectors.sws_freeContext_delegate>(swscale, "sws_freeContext");
                vectors.av_image_get_buffer_size = Get<vectors.av_image_get_buffer_size_delegate>(avutil, "av_image_get_buffer_size");
                vectors.av_image_fill_arrays = Get<vectors.av_image_fill_arrays_delegate>(avutil, "av_image_fill_arrays");
                _bound = true;
            }
        }

        private static IntPtr Load(string name, int unixMajor) => OperatingSystem.IsWindows()
            ? NativeLibrary.Load(Directory.GetFiles(LibrariesPath, name + "-*.dll")[0])
            : NativeLibrary.Load($"lib{name}.so.{unixMajor}");

        private static T Get<T>(IntPtr library, string name) where T : Delegate =>
            Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
    }
}
