using System.Runtime.InteropServices;
using FFmpeg.AutoGen.Abstractions;
using FFmpeg.AutoGen.Bindings;

namespace ELab.FFMPEG
{
    /// <summary>
    /// 像素格式转换（libswscale），结果写入自有缓冲区
    /// </summary>
    public sealed unsafe class AVPixelFormatConverter : IDisposable
    {
        private readonly AVPixelSize _sourceSize;
        private readonly AVPixelSize _destinationSize;
        private SwsContext* _context;
        private IntPtr _buffer;
        private byte_ptr4 _data;
        private int4 _linesize;

        public AVPixelFormatConverter(AVPixelSize sourceSize, AVPixelFormat sourcePixelFormat, AVPixelSize destinationSize, AVPixelFormat destinationPixelFormat)
        {
            // Must run before the sws and av_image calls below.
            FFmpegLibraries.Bind();
            _sourceSize = sourceSize;
            _destinationSize = destinationSize;
            // Source frames passed to Convert must match this size and format.
            _context = ffmpeg.sws_getContext(sourceSize.Width, sourceSize.Height, sourcePixelFormat,
                destinationSize.Width, destinationSize.Height, destinationPixelFormat, (int)SwsFlags.SWS_BILINEAR, null, null, null);
            if (_context == null)
                throw new InvalidOperationException("sws_getContext failed");
            // Alignment 1 packs rows with no padding. For example, RGB24 at 1920x1080 needs
            // 1920*3*1080 = 6,220,800 bytes.
            var size = ffmpeg.av_image_get_buffer_size(destinationPixelFormat, destinationSize.Width, destinationSize.Height, 1);
            _buffer = Marshal.AllocHGlobal(size);
            // This splits the single buffer into plane pointers and strides, which Convert reuses
            // for every frame.
            ffmpeg.av_image_fill_arrays(ref _data, ref _linesize, (byte*)_buffer, destinationPixelFormat, destinationSize.Width, destinationSize.Height, 1);
        }

        /// <summary>
        /// 转换一帧；返回的帧指向本对象的缓冲区（下次转换或 Dispose 后失效）
        /// </summary>
        public AVFrame Convert(AVFrame sourceFrame)
        {
            // Slice start 0 and the full source height convert the whole frame in one call.
            ffmpeg.sws_scale(_context, sourceFrame.data, sourceFrame.linesize, 0, _sourceSize.Height, _data, _linesize);
            // Only width, height, data and linesize are set. Each call overwrites the same buffer,
            // so an earlier result shows the new image.
            var frame = new AVFrame { width = _destinationSize.Width, height = _destinationSize.Height };
            for (uint i = 0; i < 4; i++)
            {
                frame.data[i] = _data[i];
                frame.linesize[i] = _linesize[i];
            }
            return frame;
        }

        public void Dispose()
        {
            // A second Dispose returns here, so the buffer is freed only once.
            if (_context == null) return;
            ffmpeg.sws_freeContext(_context);
            _context = null;
            Marshal.FreeHGlobal(_buffer);
            _buffer = IntPtr.Zero;
        }
    }
}
