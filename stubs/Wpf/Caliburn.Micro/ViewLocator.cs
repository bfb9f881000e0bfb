// Stand-in for Caliburn.Micro's WPF part: finds a view model's view by name, binds it and attaches it.
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// 视图定位：X.FooViewModel 的视图是 X.FooView，没有时找 X.Views.FooView（同一程序集）
    /// </summary>
    internal static class ViewLocator
    {
        /// <summary>
        /// 新建视图，按约定绑定到视图模型并附加（视图加载时视图模型的 OnViewLoaded 执行）
        /// </summary>
        public static FrameworkElement LocateForModel(object model, object context)
        {
            var type = model.GetType();
            var name = type.Name.Replace("ViewModel", "View");
            var viewType = type.Assembly.GetType($"{type.Namespace}.{name}") ?? type.Assembly.GetType($"{type.Namespace}.Views.{name}")
                ?? throw new InvalidOperationException($"找不到 {type.FullName} 的视图 {name}");
            var view = (FrameworkElement)Activator.CreateInstance(viewType);
            Conventions.Bind(view, model);
            (model as IViewAware)?.AttachView(view, context);
            return view;
        }
    }
}
