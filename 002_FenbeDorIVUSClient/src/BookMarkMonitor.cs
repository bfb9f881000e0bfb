/*
 * Raises OnBookMarkClick with the cursor position when the left button goes down inside a
 * rectangle, using a MouseHook. OnMouseMove stores the latest position, and OnMouseEvent tests it
 * against the rectangle set by UpdateArea. Events arrive only between Start and Stop.
 */
using FenbeDor.IVUS.NativeLib.Hook;
using FenbeDor.IVUS.Widgets.Dpi;
using System;
using System.Windows;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client;

public class BookMarkMonitor : ISingletonDependency
{
    private const int WM_LBUTTONDOWN = 0x0201;

    private MouseHook _mouseHook;
    private int _x;
    private int _y;
    private Point _startPoint;

    /// <summary>
    /// Stays (0,0) until UpdateArea is called, so before then only a click at exactly (0,0)
    /// matches.
    /// </summary>
    private Point _endPoint;
    /// <summary>
    /// X坐标，Y坐标
    /// </summary>
    public Action<int, int> OnBookMarkClick { get; set; }

    private Dpi _dpi;

    public BookMarkMonitor()
    {
        _mouseHook = new MouseHook();
        _mouseHook.OnMouseMove += new MouseHook.OnMouseMoveEventHandler(OnMouseMove);
        _mouseHook.OnMouseEvent += new MouseHook.OnMouseEventHandler(OnMouseEvent);
        _startPoint = new Point(0, 0);
        _dpi = DpiHelper.GetSystemDpi();
    }

    private bool OnMouseMove(int x, int y)
    {
        _x = x;
        _y = y;
        return false;
    }

    private bool OnMouseEvent(int mouseEvent)
    {
        if (mouseEvent == WM_LBUTTONDOWN && _x >= _startPoint.X && _x <= _endPoint.X && _y >= _startPoint.Y && _y <= _endPoint.Y)
        {
            OnBookMarkClick?.Invoke(_x, _y);
        }
        return false;
    }

    public void Start()
    {
        _mouseHook.Install();
    }

    public void Stop()
    {
        _mouseHook.Uninstall();
    }

    public void UpdateArea(BookmarkData bookmarkData)
    {
        _startPoint = bookmarkData.StartPoint;
        // Only the size is scaled, not the start point: a width of 100 at DpiScaleX 1.5 puts the
        // right edge 150 past StartPoint.X.
        _endPoint = new Point(_startPoint.X + bookmarkData.Width * _dpi.DpiScaleX, _startPoint.Y + bookmarkData.Height * _dpi.DpiScaleY);
    }
}
