/*
 * Backs a modal notice dialog. Callers prepare it with Confirm or Alert, the view shows Text under
 * the DisplayName caption, and OkOrCancel stores the user's choice in MessageResult before closing
 * the screen. Each property raises change notification only when its value really changes, so
 * identical assignments don't refresh bindings. SetOwner looks up the WPF Window that hosts
 * another screen's view, for use as the dialog's owner.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using FenbeDor.IVUS.Widgets;
using Volo.Abp.DependencyInjection;
using Screen = Caliburn.Micro.Screen;

namespace FenbeDor.IVUS.Client;

public class NotifyWindowViewModel : Screen, ITransientDependency
{
    private string _text;
    private NotifyWindowType _messageType = NotifyWindowType.Alert;
    private NotifyWindowResult _messageResult;

    public string Text
    {
        get => _text;
        set
        {
            // Ordinal comparison, so a change in letter case alone counts as a new value and
            // notifies.
            if (string.Equals(_text, value, StringComparison.Ordinal)) return;

            _text = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
        }
    }

    public NotifyWindowType MessageType
    {
        get => _messageType;
        set
        {
            if (_messageType == value) return;

            _messageType = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(MessageType)));
        }
    }

    public NotifyWindowResult MessageResult
    {
        get => _messageResult;
        set
        {
            if (_messageResult == value) return;

            _messageResult = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(MessageResult)));
        }
    }

    public NotifyWindowViewModel()
    {
        DisplayName = "提示";
    }

    public void Confirm(string messageBoxText, string caption = "")
    {
        MessageType = NotifyWindowType.Confirm;
        // With the default empty caption, this replaces the title set in the constructor with an
        // empty one.
        DisplayName = caption;
        Text = messageBoxText;
    }

    /// <summary>
    /// MessageType is left untouched here, so it stays Alert only while Confirm has not been called
    /// on this same instance.
    /// </summary>
    public void Alert(string messageBoxText, string caption = "")
    {
        DisplayName = caption;
        Text = messageBoxText;
    }

    public async Task OkOrCancel(NotifyWindowResult result)
    {
        // Set before closing, so code awaiting the dialog can read the choice once it returns.
        MessageResult = result;
        await TryCloseAsync();
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// Returns null when the owner has no view attached or the view is not yet inside a window.
    /// </summary>
    public object SetOwner(Screen owner)
    {
        var view = owner.GetView() as FrameworkElement;
        if (view != null)
        {
            var win = Window.GetWindow(view);
            if (win != null) return win;
        }

        return null;
    }
}
