/*
 * Supplies the preset split-screen layouts offered for selection, from one pane up to eight, each
 * with a display name, a pane count and an icon loaded as a WPF pack URI from the application's
 * resources.
 */
using System.Collections.Generic;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// 默认的布局样式
    /// </summary>
    public class DefaultLayouts : List<LayoutData>
    {
        public DefaultLayouts()
        {
            // Entries are added in ascending pane count (1, 2, 4, 6, 8), so index order follows
            // pane count; a new layout needs a matching icon under screenmodes.
            Add(new LayoutData()
            {
                Name = "一分屏",
                Count = 1,
                Icon = "pack://application:,,,/Resources/Images/screenmodes/1.png"
            });
            Add(new LayoutData()
            {
                Name = "二分屏",
                Count = 2,
                Icon = "pack://application:,,,/Resources/Images/screenmodes/2.png"
            });
            Add(new LayoutData()
            {
                Name = "四分屏",
                Count = 4,
                Icon = "pack://application:,,,/Resources/Images/screenmodes/4.png"
            });
            Add(new LayoutData()
            {
                Name = "六分屏",
                Count = 6,
                Icon = "pack://application:,,,/Resources/Images/screenmodes/6.png"
            });
            Add(new LayoutData()
            {
                Name = "八分屏",
                Count = 8,
                Icon = "pack://application:,,,/Resources/Images/screenmodes/8.png"
            });
        }
    }
}
