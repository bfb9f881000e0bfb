/*
 * Turns a device object into the text a WPF binding shows for it. An unauthorised recently used
 * device shows its code. Any other device shows its name, with the local remark in front when one
 * is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FenbeDor.IVUS.Core;
namespace FenbeDor.IVUS.Client.Converters
{
    public class DeviceDisplayConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}
			else if (value is RecentlyDevice device)
			{
				if (!device.IsAuthed)
				{
					return device.Code;
				}
				if (!string.IsNullOrEmpty(device.LocalRemark))
				{
                    // Example: remark "Lab" and name "A1" give "Lab【A1】".
                    return device.LocalRemark + "【" + device.Name + "】";
				}
				return device.Name;
			}
			else if (value is DeviceModel model)
			{
                if (!string.IsNullOrEmpty(model.LocalRemark))
                {
                    return model.LocalRemark + "【" + model.Name + "】";
                }
                return model.Name;
            }
			// Any other type gives null, so the binding shows nothing.
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
            // One-way only: converting back from the target throws.
            throw new NotSupportedException();
        }
	}
}
