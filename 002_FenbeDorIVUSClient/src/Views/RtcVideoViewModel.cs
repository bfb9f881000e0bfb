/*
 * Draws WebRTC I420 video frames into a WPF bitmap. Each frame's plane pointers are wrapped in an
 * FFmpeg AVFrame and converted from YUV420P to BGRA. The result is then copied, on the UI thread,
 * into the WriteableBitmap exposed as VideoSource. The converter, frame and bitmap come from
 * OnRenderFirstVideoFrame, and OnRenderI420AVideoFrame rebuilds them through it whenever the frame
 * size changes. An AutoResetEvent lets only one frame copy run at a time, and deactivation
 * disposes everything.
 */
using Caliburn.Micro;
using ELab.FFMPEG;
using FFmpeg.AutoGen.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.WebRTC;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Volo.Abp.DependencyInjection;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace FenbeDor.IVUS.Client.Views
{
    public class RtcVideoViewModel : Screen, IDisposable, ITransientDependency
    {
        private ImageSource? _videoSource;
        public ImageSource? VideoSource
        {
            get { return _videoSource; }
            set
            {
                if (Equals(_videoSource, value)) return;
                _videoSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VideoSource)));
            }
        }
        /// <summary>
        /// Starts true and is set to false on the UI thread when the first frame is set up.
        /// </summary>
        public bool ShowProcess { get => showProcess; set { if(showProcess == value) return; showProcess = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowProcess))); } }

        private bool showProcess = true;
        private WriteableBitmap? _writeableBitmap;
        private readonly ILogger<RtcVideoViewModel> _logger;
        /// <summary>
        /// Created signalled, so the first frame's WaitOne passes at once. Once the event has been
        /// disposed and set to null, WaitOne through ?. gives null rather than true, and frames
        /// stop being copied to the bitmap.
        /// </summary>
        private AutoResetEvent _autoResetEvent = new(true);
        private AVPixelFormatConverter _vfc;
        /// <summary>
        /// AVFrame is a struct, so before any setup its width and height are 0. For example, a
        /// first 640x480 frame then differs from 0x0, and OnRenderI420AVideoFrame runs the setup
        /// itself.
        /// </summary>
        private AVFrame aVFrame;

        public RtcVideoViewModel(ILogger<RtcVideoViewModel> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Clears the bound image and bitmap and disposes the converter and the event. Each is set
        /// to null so repeated Dispose calls pass over it.
        /// </summary>
        public void Dispose()
        {
            VideoSource = null;
            _writeableBitmap = null;
            _vfc?.Dispose();
            _vfc = null;

            _autoResetEvent?.Dispose();
            _autoResetEvent = null;

            GC.SuppressFinalize(this);
        }

        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            Dispose();
            return base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Converter, frame and bitmap are sized from the first frame; when a later frame changes
        /// size, OnRenderI420AVideoFrame drops them and calls this again to rebuild them.
        /// </summary>
        public void OnRenderFirstVideoFrame(I420AVideoFrame videoFrame)
        {
            int videoWidth = (int)videoFrame.width;
            int videoHeight = (int)videoFrame.height;
            // The converter and frame are built only when none exists. Only the size is set here;
            // the plane pointers and strides are filled in for every frame.
            if (_vfc == null)
            {
                AVPixelSize aVPixelSize = new AVPixelSize(videoWidth, videoHeight);
                _vfc = new AVPixelFormatConverter(aVPixelSize, AVPixelFormat.AV_PIX_FMT_YUV420P,
                                                aVPixelSize, AVPixelFormat.AV_PIX_FMT_BGRA);

                aVFrame = new AVFrame()
                {
                    data = new FFmpeg.AutoGen.Abstractions.byte_ptr8(),
                    width = (int)videoWidth,
                    height = (int)videoHeight,
                    linesize = new FFmpeg.AutoGen.Abstractions.int8()
                };
            }
            // The bitmap has to be created on the dispatcher thread that owns it. Bgr32 uses the
            // same four bytes per pixel as BGRA, with the alpha byte ignored.
            Execute.OnUIThread(() =>
            {
                ShowProcess = false;
                if (_writeableBitmap == null)
                {
                    _writeableBitmap = new WriteableBitmap(videoWidth, videoHeight, 96.0, 96.0, PixelFormats.Bgr32, null);
                    VideoSource = _writeableBitmap;
                }
            });
        }


        public unsafe void OnRenderI420AVideoFrame(I420AVideoFrame videoFrame)
        {
            int videoWidth = (int)videoFrame.width;
            int videoHeight = (int)videoFrame.height;
            // 分辨率变化时按新尺寸重建转换器和位图
            if (videoWidth != aVFrame.width || videoHeight != aVFrame.height)
            {
                // Clearing both the converter and the bitmap makes OnRenderFirstVideoFrame rebuild
                // them at the new size and bind the new bitmap, for example when the video goes
                // from 640x480 to 1280x720.
                _vfc?.Dispose();
                _vfc = null;
                _writeableBitmap = null;
                OnRenderFirstVideoFrame(videoFrame);
            }
            // Strides and pointers are overwritten for every frame, so aVFrame only ever refers to
            // the planes of the current frame.
            aVFrame.linesize[0] = videoFrame.strideY;
            aVFrame.linesize[1] = videoFrame.strideU;
            aVFrame.linesize[2] = videoFrame.strideV;
            aVFrame.data[0] = (byte*)videoFrame.dataY;
            aVFrame.data[1] = (byte*)videoFrame.dataU;
            aVFrame.data[2] = (byte*)videoFrame.dataV;
            var outputFrame = _vfc.Convert(aVFrame);

            // Caliburn's Execute.OnUIThread runs synchronously, so the copy finishes before Set
            // below. Calls arriving on several threads therefore pass through the copy one at a
            // time.
            if (_autoResetEvent?.WaitOne() == true)
            {
                Execute.OnUIThread(() =>
                {
                    try
                    {
                        if (_writeableBitmap != null)
                        {
                            _writeableBitmap.Lock();
                            // The bytes copied are the BGRA row stride times the height. For
                            // example, a 640-pixel row with a 2560-byte stride over 480 rows gives
                            // 1,228,800 bytes.
                            NativeMethods.RtlMoveMemory(_writeableBitmap.BackBuffer, (IntPtr)outputFrame.data[0], (uint)(outputFrame.linesize[0] * videoHeight));
                            _writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, videoWidth, videoHeight));
                            _writeableBitmap.Unlock();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, nameof(OnRenderI420AVideoFrame));
                    }
                });
            }

            // If Set returns false, the event is disposed and dropped, and later frames are no
            // longer copied to the bitmap.
            if (_autoResetEvent?.Set() == false)
            {
                _autoResetEvent?.Dispose();
                _autoResetEvent = null;
            }
        }


    }
}
