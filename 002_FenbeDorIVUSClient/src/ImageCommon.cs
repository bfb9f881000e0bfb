/*
 * Loads WPF bitmaps from paths or URIs, falling back to the shared small logo when loading fails.
 * It uses System.Drawing to make thumbnails, recompress images to JPEG, and read files as bytes or
 * Base64. The path and stream thumbnail overloads decode an Image and pass it to the Image
 * overload, which scales or crops it, saves it in the chosen format and disposes the source.
 * DownLoadImage chains a WebClient download into that thumbnail path, and ConverToBase64 builds on
 * GetPictureData.
 */
using FenbeDor.IVUS.Client.Common;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenbeDor.IVUS.Client
{
    //图片加载帮助类
    public static class ImageCommon
    {
        /// <summary>
        /// On runtimes that honour this attribute, the catch below also receives corrupted-state
        /// exceptions such as access violations, so a damaged file still yields the logo.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public static BitmapImage GetImageByPath(string path)
        {
            try
            {
                // A missing path and a read or decode failure both fall back to the shared small
                // logo, so callers get an image rather than an exception.
                if (File.Exists(path))
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    // The bytes are read whole into a MemoryStream and, with OnLoad, decoded at
                    // EndInit, so the file is not kept open or locked after this returns.
                    bitmap.StreamSource = new MemoryStream(File.ReadAllBytes(path));
                    bitmap.EndInit();
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it.
                    bitmap.Freeze();//解决内存溢出问题
                    return bitmap;
                }
                else
                {
                    return AppOemResource.LogoSmallImage;
                }
            }
            catch (Exception)
            {
                return AppOemResource.LogoSmallImage;
            }
        }

        /// <summary>
        /// There is no try block and the URI must be absolute, so a relative or malformed string
        /// throws UriFormatException to the caller. The bitmap is not frozen, so it stays tied to
        /// the creating thread.
        /// </summary>
        public static BitmapImage ViewImage(string fileUri)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(fileUri, UriKind.Absolute);
            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Uses the BitmapImage constructor with a URI that may be relative; any exception from
        /// parsing or loading returns the logo instead.
        /// </summary>
        public static ImageSource GetImage(string path)
        {
            try
            {
                return new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                return AppOemResource.LogoSmallImage;
            }
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static BitmapImage GetBitmapImageByImage(string path)
        {
            // Works like GetImageByPath but from a URI, so pack or web URIs work as well as file
            // paths. OnLoad decodes everything at EndInit, so load errors surface inside this try.
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                bitmap.Freeze();//解决内存溢出问题
                return bitmap;
            }
            catch (Exception)
            {
                return AppOemResource.LogoSmallImage;
            }
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static ImageSource GetImageNoFreezeByPath(string path)
        {
            // Same as GetBitmapImageByImage without Freeze, so the result can still be modified
            // but belongs to the thread that created it.
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();

                return bitmap;
            }
            catch (Exception)
            {
                return AppOemResource.LogoSmallImage;
            }
        }

        /// <summary>
        /// 是否存在头像文件
        /// </summary>
        /// <param name="avaterPath"></param>
        /// <returns></returns>
        public static bool IsExistAvater(string avaterPath)
        {
            // File.Exists returns false, rather than throwing, for null, empty or invalid paths
            // and for files the caller cannot access.
            if (File.Exists(avaterPath))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImage">原始图片</param>
        /// <param name="thumbnailPath">缩略图地址</param>
        /// <param name="width">则生成的宽</param>
        /// <param name="height">则生成的高</param>
        /// <param name="mode">生成缩略图的方式</param>
        /// <param name="imageType">生成缩略图的格式</param>
        public static void MakeThumbnail(Image originalImage, string thumbnailPath, int width = 45, int height = 45, string mode = "HW", string imageType = "png")
        {
            // towidth and toheight are the output size; x, y, ow and oh are the source rectangle.
            // They start as the full image scaled to width by height.
            int towidth = width;
            int toheight = height;
            int x = 0, y = 0, ow = originalImage.Width, oh = originalImage.Height;

            switch (mode)
            {
                // W keeps the width and derives the height from the source aspect ratio in integer
                // math: a 200x100 source with width 45 gives 100*45/200 = 22.
                case "W"://指定宽，高按比例 
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H"://指定高，宽按比例
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                // Cut fills the full width-by-height box without distortion by cropping a centred
                // region of the source that has the target aspect ratio.
                case "Cut"://指定高宽裁减（不变形)    
                    // When the source is wider than the target, the full height is kept and the
                    // sides are cropped. For 200x100 into 45x45 the ratio is 2 > 1, so ow =
                    // 100*45/45 = 100 and x = (200-100)/2 = 50.
                    if ((double)originalImage.Width / (double)originalImage.Height > towidth / (double)toheight)
                    {
                        oh = originalImage.Height;
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        // When the source is taller or equal, the full width is kept and the top
                        // and bottom are cropped; 100x200 into 45x45 gives oh = 100 and y = 50.
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;
                    }
                    break;
                // HW and any unrecognised mode stretch the whole source to exactly width by
                // height, which can distort it.
                case "HW"://指定高宽缩放（可能变形）                
                default:
                    break;
            }
            //新建一个bmp图片
            System.Drawing.Image bitemp = new Bitmap(towidth, toheight);
            //新建一个画板
            Graphics g = System.Drawing.Graphics.FromImage(bitemp);
            //设置高质量插值法
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            //设置高质量,低速度呈现平滑程度
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //清空画布并以透明背景色填充
            g.Clear(System.Drawing.Color.Transparent);
            //在指定位置并且按指定大小绘制原图片的指定部分
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
                new Rectangle(x, y, ow, oh), GraphicsUnit.Pixel);

            // The finally block disposes the passed-in Image as well as the new bitmap and
            // Graphics. Callers must not use originalImage afterwards, whether the save succeeded
            // or threw.
            try
            {
                //按指定格式保存缩略图
                switch (imageType.ToLower())
                {
                    // The format name is lower-cased first, so "PNG" matches png; any unlisted
                    // name, including "jpeg", is written as JPEG.
                    case "gif"://指定为gif
                        bitemp.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Gif);
                        break;
                    case "jpg"://指定为jpg
                        bitemp.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                    case "bmp"://指定为bmp
                        bitemp.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Bmp);
                        break;
                    case "png":
                        bitemp.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Png);
                        break;
                    default://默认为jpg
                        bitemp.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                        break;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                originalImage.Dispose();
                bitemp.Dispose();
                g.Dispose();
            }
        }
        /// <summary>
        ///  生成缩略图[重载方法]
        /// </summary>
        /// <param name="originalPath">原始图片地址（如：d:\image.png）</param>
        /// <param name="thumbnailPath">缩略图地址（如：d:\image.png）</param>
        /// <param name="width">则生成的宽</param>
        /// <param name="height">则生成的高</param>
        /// <param name="mode">生成缩略图的方式</param>
        /// <param name="imageType">生成缩略图的格式</param>
        public static void MakeThumbnail(string originalPath, string thumbnailPath, int width = 45, int height = 45, string mode = "HW", string imageType = "png")
        {
            // Image.FromFile keeps the source file locked until the image is disposed, which the
            // inner overload does. Mode and format are passed on to it.
            System.Drawing.Image originalImage = System.Drawing.Image.FromFile(originalPath);
            MakeThumbnail(originalImage, thumbnailPath, width, height, mode, imageType);
        }
        /// <summary>
        /// 生成缩略图[重载方法]
        /// </summary>
        /// <param name="stream">原始图片地址（如：d:\image.png）</param>
        /// <param name="thumbnailPath">缩略图地址（如：d:\image.png）</param>
        /// <param name="width">则生成的宽</param>
        /// <param name="height">则生成的高</param>
        /// <param name="mode">生成缩略图的方式</param>
        /// <param name="imageType">生成缩略图的格式</param>
        public static void MakeThumbnail(Stream stream, string thumbnailPath, int width = 45, int height = 45, string mode = "HW", string imageType = "png")
        {
            // Image.FromStream needs the stream to stay readable until the image is disposed. The
            // inner overload disposes the image but leaves the stream itself to the caller.
            System.Drawing.Image originalImage = System.Drawing.Image.FromStream(stream);
            MakeThumbnail(originalImage, thumbnailPath, width, height, mode, imageType);
        }

        /// <summary>
        /// 下载头像图片并生成缩略图
        /// </summary>
        /// <param name="avatarUrl">头像在腾讯服务器上的网络地址路径</param>
        /// <param name="fileName">本地下载后的头像存放地址</param>
        /// <returns></returns>
        public static bool DownLoadImage(string avatarUrl, string fileName)
        {
            // "avatar.png" gives "avatar_large.png"; only the extension of the file name is split
            // off, so dots in the folder or earlier in the name are kept.
            //获取大头像存放地址
            var tempString = Path.ChangeExtension(fileName, null) + "_large" + Path.GetExtension(fileName);
            try
            {
                // The download and the thumbnail share one try, so a thumbnail failure after a
                // good download also takes the fallback in the catch.
                using (WebClient webClient = new WebClient())
                {
                    //先下载大头像到本地
                    webClient.DownloadFile(avatarUrl, tempString);
                    //将下载到本地的大头像生成小缩略图
                    ImageCommon.MakeThumbnail(tempString, fileName, 45, 45, "HW", "png");
                    return true;
                }
            }
            catch (Exception)
            {
                // If the large file exists, a copy of it stands in for the thumbnail. File.Copy is
                // called without overwrite, so an existing file at fileName makes it throw out of
                // this method.
                if (File.Exists(tempString))
                {
                    //出现异常，则直接讲大头像保存到用户目录
                    File.Copy(tempString, fileName);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 图片转换成字节数组
        /// </summary>
        /// <param name="imagepath"></param>
        /// <returns></returns>
        public static byte[] GetPictureData(string imagepath)
        {
            // Returns null, not an empty array, when the file does not exist; ConverToBase64 tests
            // for that.
            byte[] byData = null;
            if (File.Exists(imagepath))
            {

                // FileShare.ReadWrite lets the read proceed while another process holds the file
                // open for writing.
                using (FileStream FS = new FileStream(imagepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (BinaryReader binary = new BinaryReader(FS))
                    {
                        long longs = binary.BaseStream.Length;
                        byData = new byte[longs];
                        // The whole length is read in one call, and the cast means the file size
                        // must fit in an int.
                        byData = binary.ReadBytes((int)longs);
                        binary.Close();
                    }
                    //清空FS对象占的资源
                    FS.Close();
                }
                return byData;
            }
            return null;
        }

        /// <summary>
        /// 字节数组转化为图片
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Image BytesToImage(byte[] bytes)
        {
            // The MemoryStream is not disposed here because a GDI+ Image decoded from a stream
            // needs that stream for its lifetime.
            return Image.FromStream(new MemoryStream(bytes));
        }

        /// <summary>
        /// Gives the Base64 of the raw file bytes, not a re-encoded image, and null when the file
        /// is missing.
        /// </summary>
        public static string ConverToBase64(string imagepath)
        {
            byte[] names = GetPictureData(imagepath);
            if (names != null)
            {
                return System.Convert.ToBase64String(names);
            }
            return null;
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <param name="comparedPath">压缩图片文件保存路径</param>
        /// <param name="imageData">压缩图片字节数组</param>
        /// <returns></returns>
        public static bool CompressionImage(string comparedPath, byte[] imageData)
        {
            // The outer catch turns a decode failure, from invalid bytes or null data, into false.
            try
            {
                using (Stream stream = new MemoryStream(imageData))
                {
                    Image image = System.Drawing.Image.FromStream(stream);
                    ImageFormat thisFormat = image.RawFormat;
                    int width = 0, height = 0;
                    Size oldSize = new Size(image.Width, image.Height);

                    // The output is cut to 4:3 from the shorter side with integer division: a
                    // 1000x800 landscape image gives height 800 and width 800/3*4 = 266*4 = 1064.
                    if (oldSize.Width > oldSize.Height)
                    {
                        height = oldSize.Height;
                        width = (int)(height / 3 * 4);
                    }
                    else
                    {
                        // For portrait or square images the width is kept and height = width/4*3,
                        // so 600 wide gives 600/4*3 = 450.
                        width = oldSize.Width;
                        height = (int)(width / 4 * 3);
                    }

                    Bitmap newImage = new Bitmap(width, height);
                    try
                    {
                        try
                        {
                            Graphics g = Graphics.FromImage(newImage);
                            g.Clear(System.Drawing.Color.Transparent);
                            //设置画布的描绘质量
                            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                            // The whole source is drawn into the new size, so its proportions
                            // change whenever the source is not already 4:3.
                            g.DrawImage(image, new Rectangle(0, 0, width + 1, height + 1), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                            g.Dispose();
                            EncoderParameters encoderParams = new EncoderParameters();
                            long[] quality = new long[1];
                            // The file is always written as JPEG at encoder quality 78 on a 0 to
                            // 100 scale, whatever the source format.
                            quality[0] = 78;
                            EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                            encoderParams.Param[0] = encoderParam;

                            newImage.Save(comparedPath, GetEncoder(ImageFormat.Jpeg), encoderParams); //压缩图片比较
                        }
                        catch
                        {
                            image?.Dispose();
                            newImage?.Dispose();
                            return false;
                        }
                    }
                    finally
                    {
                        image?.Dispose();
                        newImage?.Dispose();
                    }
                    // False when decoding, creating the bitmap, drawing or saving fails.
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first codec whose FormatID matches the format's Guid, or null when none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
