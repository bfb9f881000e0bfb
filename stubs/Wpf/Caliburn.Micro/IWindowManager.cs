// Stand-in for Caliburn.Micro's WPF part: the service that shows a view model in a window.
namespace Caliburn.Micro
{
    /// <summary>
    /// 以窗口显示视图模型
    /// </summary>
    public interface IWindowManager
    {
        /// <summary>
        /// 模态显示，窗口关闭后返回其 DialogResult
        /// </summary>
        Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);

        /// <summary>
        /// 非模态显示
        /// </summary>
        Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }
}
