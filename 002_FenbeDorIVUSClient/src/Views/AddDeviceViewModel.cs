/*
 * View model for a screen titled "如何添加设备" with no further behaviour. Its ITransientDependency
 * marker means each resolution yields a new instance.
 */
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Core.Helpers;
using FenbeDor.IVUS.NativeLib;
using FenbeDor.IVUS.Widgets;
using Microsoft.Win32;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views
{
    public class AddDeviceViewModel : Screen, ITransientDependency
    {
        public AddDeviceViewModel()
        {
            // Caliburn.Micro shows DisplayName as the title of the window hosting this screen.
            DisplayName = "如何添加设备";
        }
    }
}
