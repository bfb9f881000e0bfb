using System.Drawing;

namespace FenbeDor.IVUS.Client
{
    /// <summary>
    /// 事件聚合器消息标记
    /// </summary>
    public interface IMessenger
    {
    }

    /// <summary>
    /// 屏幕区域
    /// </summary>
    public interface IScreenRegion
    {
        Point UpperLeftCorner { get; set; }
        Point LowerRightCorner { get; set; }
        int Height { get; }
        int Width { get; }
    }
}
