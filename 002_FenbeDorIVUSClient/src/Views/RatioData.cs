/*
 * Holds one aspect-ratio option: a label, its numeric value and whether it is selected. Setters
 * skip a value equal to the current one and raise a change notification only when the stored value
 * actually changes.
 */
using FenbeDor.IVUS.Core;
using System;

namespace FenbeDor.IVUS.Client.Views
{
    public class RatioData : NotifyBase
    {
        private string _name;
        private double _value;
        private bool _isSelected;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }


        public double Value
        {
            get { return _value; }
            set
            {
                // Exact double equality is used, so a value that differs only in its last digits,
                // such as 1.333333333 versus 4.0 / 3, counts as a change.
                if (_value == value)
                {
                    return;
                }
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }


        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
