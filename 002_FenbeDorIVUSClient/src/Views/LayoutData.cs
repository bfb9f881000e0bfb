/*
 * Describes one split-screen layout option with a name, a pane count and an icon path. Each setter
 * ignores a value equal to the current one; otherwise it stores the value and raises a change
 * notification, so bindings refresh only on real changes.
 */
using FenbeDor.IVUS.Core;
using System;

namespace FenbeDor.IVUS.Client.Views
{
    public class LayoutData : NotifyBase
    {
        private string _name;
        private int _count;
        private string _icon;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Ordinal comparison is case-sensitive and culture-independent; two nulls count as
                // equal, so setting null again raises nothing.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// 分屏个数
        /// </summary>

        public int Count
        {
            get { return _count; }
            set
            {
                if (_count == value)
                {
                    return;
                }
                _count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        public string Icon
        {
            get { return _icon; }
            set
            {
                if (string.Equals(_icon, value, StringComparison.Ordinal))
                {
                    return;
                }
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
    }
}
