// Stand-in for Caliburn.Micro's WPF part: the naming conventions that bind a view's named elements to its view model.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Caliburn.Micro.Xaml;

namespace Caliburn.Micro
{
    /// <summary>
    /// 命名约定：与方法同名的按钮单击时调用它（切换按钮把 IsChecked 传给唯一的参数）；
    /// 与属性同名的元素绑定其主值；名为 Items 的列表选中项绑定导体的 ActiveItem；
    /// 内容控件的属性值是视图模型时显示它的视图
    /// </summary>
    internal static class Conventions
    {
        public static void Bind(FrameworkElement view, object model)
        {
            view.DataContext = model;
            var named = new List<FrameworkElement>();
            Collect(view, named);
            foreach (var element in named)
                Apply(element, model);
        }

        private static void Collect(DependencyObject parent, List<FrameworkElement> named)
        {
            foreach (var element in LogicalTreeHelper.GetChildren(parent).OfType<FrameworkElement>())
            {
                if (!string.IsNullOrEmpty(element.Name))
                    named.Add(element);
                Collect(element, named);
            }
        }

        private static void Apply(FrameworkElement element, object model)
        {
            // Buttons get no IsEnabled from a Can-prefixed property, unlike Caliburn.Micro.
            var method = model.GetType().GetMethod(element.Name);
            if (method != null)
            {
                // Parameters are not filled from elements of the same name as in Caliburn.Micro;
                // only a toggle's IsChecked is passed.
                if (element is ButtonBase button)
                    button.Click += (s, e) => Message.Invoke(model, method,
                        button is ToggleButton toggle && method.GetParameters().Length == 1 ? [toggle.IsChecked] : []);
                return;
            }
            var property = model.GetType().GetProperty(element.Name);
            if (property == null)
                return;
            var (target, binding) = element switch
            {
                TextBox => (TextBox.TextProperty, new Binding { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }),
                TextBlock => (TextBlock.TextProperty, new Binding()),
                ToggleButton => (ToggleButton.IsCheckedProperty, new Binding()),
                ItemsControl => (ItemsControl.ItemsSourceProperty, new Binding()),
                RangeBase => (RangeBase.ValueProperty, new Binding()),
                Image => (Image.SourceProperty, new Binding()),
                ContentControl => (ContentControl.ContentProperty, new Binding { Converter = ViewConverter.Instance }),
                _ => (null, null)
            };
            if (target == null || element.ReadLocalValue(target) != DependencyProperty.UnsetValue)
                return;
            binding.Path = new PropertyPath(element.Name);
            binding.Mode = property.SetMethod?.IsPublic == true ? BindingMode.Default : BindingMode.OneWay;
            element.SetBinding(target, binding);
            if (element is Selector && element.Name == "Items" && model is IHaveActiveItem)
                element.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(IHaveActiveItem.ActiveItem)) { Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// 视图模型换成其视图，其他值原样显示
        /// </summary>
        private sealed class ViewConverter : IValueConverter
        {
            public static readonly ViewConverter Instance = new();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is IViewAware model ? ViewLocator.LocateForModel(model, null) : value;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
                throw new NotSupportedException();
        }
    }
}
