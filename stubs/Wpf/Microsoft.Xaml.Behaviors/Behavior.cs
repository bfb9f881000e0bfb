// Stand-in for Microsoft.Xaml.Behaviors.Wpf: a behaviour attached to one element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// 附加到 T 元素的行为：Attach 后 AssociatedObject 为该元素并调用 OnAttached，Detach 时先调用 OnDetaching
    /// </summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
