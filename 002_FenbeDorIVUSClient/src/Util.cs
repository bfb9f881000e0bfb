/*
 * Screen capture output helpers: AnimationCreator grabs a series of screenshots from a
 * ScreenCapture and writes them as an animated GIF, and PictureCreator encodes a single
 * BitmapImage as JPEG or BMP.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Views.Widgets;

namespace FenbeDor.IVUS.Client;

internal static class AnimationCreator
{
    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    /// <summary>
    /// Takes frames screenshots with wait milliseconds after each, so the run lasts about frames ×
    /// wait plus one second before the file is written; a full collection after each frame keeps
    /// bitmap memory from piling up.
    /// </summary>
    public static void CreateAnimation(ScreenCapture sc, int frames, int wait, string filename)
    {
        var encoder = new GifBitmapEncoder();
        for (var i = 0; i < frames; i++)
        {
            using (var bmp = sc.GetBitmapOfScreen())
            {
                var sizeOptions = BitmapSizeOptions.FromEmptyOptions();
                var hBitmap = bmp.GetHbitmap();
                var bitmapFrame = BitmapFrame.Create(System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, sizeOptions));
                // The GDI handle from GetHbitmap is not freed by the GC, so it is deleted once copied.
                DeleteObject(hBitmap);
                encoder.Frames.Add(bitmapFrame);
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
            Thread.Sleep(wait);
        }

        // Fixed one-second pause after the last capture before the GIF is saved.
        Thread.Sleep(1000);
        using (var output = new FileStream(filename, FileMode.Create))
        {
            encoder.Save(output);
            encoder.Frames.Clear();
            encoder = null;
        }

        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}

internal static class PictureCreator
{
    /// <summary>
    /// The extension is appended to filename through ref so the caller learns the real path;
    /// quality applies only to JPEG. An unknown format throws before any file is created.
    /// </summary>
    internal static void TakeScreenshot(BitmapImage bitmap, PictureFormat format, ref string filename,
        int quality)
    {
        BitmapEncoder encoder;
        switch (format)
        {
            case PictureFormat.Jpg:
                filename = filename + ".jpg";
                encoder = new JpegBitmapEncoder { QualityLevel = quality };
                break;
            case PictureFormat.Bmp:
                filename = filename + ".bmp";
                encoder = new BmpBitmapEncoder();
                break;
            default:
                throw new ArgumentException("Unknown format format");
        }

        // Create truncates an existing file, so no old trailing bytes remain after the new image.
        using (var fileStream = new FileStream(filename, FileMode.Create))
        {
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(fileStream);
            encoder.Frames.Clear();
        }
    }
}
