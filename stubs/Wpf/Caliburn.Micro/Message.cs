// Stand-in for Caliburn.Micro's WPF part: cal:Message.Attach, calling a view model method with arguments on an event.
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro.Xaml")]

// Kept out of namespace Caliburn.Micro: the client imports it beside TIM, whose Message class it means.
namespace Caliburn.Micro.Xaml
{
    /// <summary>
    /// cal:Message.Attach="[Event E] = [Action M(args)]" 或 "M(args)"（元素的默认事件）。
    /// 方法在元素或其上层的 DataContext 上找；参数为字面值、$dataContext、$eventArgs、$this.Prop 或 element.Prop
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        /// <summary>
        /// Holds one message; several joined by semicolons, which Caliburn.Micro accepts, fail here
        /// and throw.
        /// </summary>
        private static readonly Regex Form = new(@"^\s*(\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+)?(?<method>\w+)\s*(\((?<args>[^)]*)\))?\s*\]?\s*$");

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            var match = Form.Match((string)e.NewValue);
            if (!match.Success)
                throw new FormatException($"无法解析 Message.Attach：{e.NewValue}");
            // Other element kinds throw; Caliburn.Micro uses Loaded for any FrameworkElement.
            var eventName = match.Groups["event"].Success ? match.Groups["event"].Value : element switch
            {
                ButtonBase => "Click",
                TextBox => "TextChanged",
                Selector => "SelectionChanged",
                RangeBase => "ValueChanged",
                _ => throw new InvalidOperationException($"{element.GetType().Name} 没有默认事件，请写 [Event 事件名]")
            };
            var args = match.Groups["args"].Value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var trigger = new Trigger(element, match.Groups["method"].Value, args);
            var info = element.GetType().GetEvent(eventName) ?? throw new InvalidOperationException($"{element.GetType().Name} 没有事件 {eventName}");
            info.AddEventHandler(element, Delegate.CreateDelegate(info.EventHandlerType, trigger, typeof(Trigger).GetMethod(nameof(Trigger.Fire))));
        }

        /// <summary>
        /// 调用方法（参数为字符串而类型不符时按参数类型转换），返回 Task 时等待它
        /// </summary>
        internal static async void Invoke(object target, MethodInfo method, object[] values)
        {
            var parameters = method.GetParameters();
            var args = values.Select((v, i) => v is string s && !parameters[i].ParameterType.IsAssignableFrom(typeof(string))
                ? TypeDescriptor.GetConverter(parameters[i].ParameterType).ConvertFromInvariantString(s) : v).ToArray();
            if (method.Invoke(target, args) is Task task)
                await task;
        }

        private sealed class Trigger
        {
            private readonly FrameworkElement _element;
            private readonly string _method;
            private readonly string[] _args;

            public Trigger(FrameworkElement element, string method, string[] args)
            {
                _element = element;
                _method = method;
                _args = args;
            }

            public void Fire(object sender, EventArgs e)
            {
                for (var element = _element; element != null; element = (VisualTreeHelper.GetParent(element) ?? element.Parent) as FrameworkElement)
                {
                    var method = element.DataContext?.GetType().GetMethod(_method);
                    if (method != null)
                    {
                        Invoke(element.DataContext, method, _args.Select(a => Resolve(a, e)).ToArray());
                        return;
                    }
                }
                throw new MissingMethodException($"DataContext 上没有方法 {_method}");
            }

            private object Resolve(string arg, EventArgs e)
            {
                if (arg == "$dataContext")
                    return _element.DataContext;
                if (arg == "$eventArgs")
                    return e;
                // $source, $view and $executionContext, special in Caliburn.Micro, pass here as
                // literal strings.
                var dot = arg.IndexOf('.');
                var source = dot < 0 ? null : arg.StartsWith("$this.") ? _element : _element.FindName(arg[..dot]);
                return source == null ? arg.Trim('\'') : source.GetType().GetProperty(arg[(dot + 1)..]).GetValue(source);
            }
        }
    }
}
