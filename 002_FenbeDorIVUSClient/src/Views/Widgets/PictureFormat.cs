namespace FenbeDor.IVUS.Client.Views.Widgets
{
    /// <summary>
    /// 截图格式
    /// </summary>
    public enum PictureFormat
    {
        Jpg,
        Bmp
    }
}
