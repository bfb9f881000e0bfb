// Stand-in for Caliburn.Micro's WPF part: shows a view model's view (located by name) in a window.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// 按名称找到视图，不是窗口时包进窗口；settings 按名称设为窗口属性（如 "Owner"）；
    /// 显示前激活视图模型，窗口关闭时使之失活并关闭
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public async Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = await CreateWindowAsync(rootModel, context, settings);
            WpfPlatformProvider.Dialogs.Add(window);
            try
            {
                return window.ShowDialog();
            }
            finally
            {
                WpfPlatformProvider.Dialogs.Remove(window);
            }
        }

        public async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            (await CreateWindowAsync(rootModel, context, settings)).Show();
        }

        private static async Task<Window> CreateWindowAsync(object rootModel, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, context);
            // No Title is bound to DisplayName, unlike Caliburn.Micro.
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight };
            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                // Unknown names throw; Caliburn.Micro skips them.
                var property = window.GetType().GetProperty(setting.Key) ?? throw new ArgumentException($"窗口没有属性 {setting.Key}");
                property.SetValue(window, setting.Value);
            }
            if (rootModel is IDeactivate deactivate)
                window.Closed += async (s, e) => await deactivate.DeactivateAsync(true);
            await ScreenExtensions.TryActivateAsync(rootModel);
            return window;
        }
    }
}
