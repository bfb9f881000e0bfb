namespace ELab.FFMPEG
{
    /// <summary>
    /// 画面尺寸（像素）
    /// </summary>
    public struct AVPixelSize
    {
        /// <summary>
        /// default(AVPixelSize) is 0x0.
        /// </summary>
        public AVPixelSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }
}
