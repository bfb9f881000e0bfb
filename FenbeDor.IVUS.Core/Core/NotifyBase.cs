using System.ComponentModel;

namespace FenbeDor.IVUS.Core
{
    /// <summary>
    /// 属性变更通知基类
    /// </summary>
    public abstract class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is read once, so having no subscribers is a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A public wrapper so code outside the subclass can raise the notification.
        /// </summary>
        public void NotifyOfPropertyChange(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
