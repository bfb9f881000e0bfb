/*
 * Shell module for the settings page that conducts a set of settings modules, one active at a
 * time, ordered by their Index. Each activation re-resolves the modules from the container,
 * rebuilds Items, activates the first module and starts listening for the find-password message.
 * Deactivation stops listening and clears the find-password screen. That message puts a
 * FindPasswordViewModel into ChangePasswordViewModel, and the screen's close action removes it
 * again.
 */
using System.ComponentModel;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.Client.Contracts;

namespace FenbeDor.IVUS.Client.Views;

public class SettingsViewModel : Conductor<ISettingsModule>.Collection.OneActive, IShellModule, IHaveIndex, IHaveIcon
{
    private readonly MessageMediator _messageMediator;
    private readonly ILifetimeScope _lifetimeScope;
    /// <summary>
    /// Default ordering value of this module, exposed through IHaveIndex.
    /// </summary>
    private int _index = 3;

    public int Index
    {
        get => _index;
        set
        {
            if (_index == value) return;

            _index = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
        }
    }

    private string _icon = "\uE6B0";

    public string Icon
    {
        get => _icon;
        set
        {
            if (string.Equals(_icon, value, StringComparison.Ordinal)) return;

            _icon = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Icon)));
        }
    }

    private IScreen _changePasswordViewModel;

    public IScreen ChangePasswordViewModel
    {
        get => _changePasswordViewModel;
        set
        {
            if (Equals(_changePasswordViewModel, value)) return;

            _changePasswordViewModel = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChangePasswordViewModel)));
        }
    }

    public SettingsViewModel(IEnumerable<ISettingsModule> items, MessageMediator messageMediator, ILifetimeScope lifetimeScope)
    {
        // The constructor fills Items, but OnActivateAsync clears and refills them on every
        // activation.
        Items.AddRange(items.OrderBy(t => t.Index));
        DisplayName = "常用设置";
        _messageMediator = messageMediator;
        _lifetimeScope = lifetimeScope;
    }

    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        // Resolving again gives whatever instances the container's registrations supply, replacing
        // the list built earlier.
        var items = _lifetimeScope.Resolve<IEnumerable<ISettingsModule>>();
        Items.Clear();
        Items.AddRange(items.OrderBy(t => t.Index));
        await ActivateItemAsync(Items.FirstOrDefault(), cancellationToken);
        // Paired with RemoveListener in OnDeactivateAsync, so the handler is registered only while
        // this page is active.
        _messageMediator.AddListener<string>(MessageEventType.ShowFindPasswordViewModel, OnShowFindPasswordViewModel);
        await base.OnActivateAsync(cancellationToken);
    }

    protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        _messageMediator.RemoveListener<string>(MessageEventType.ShowFindPasswordViewModel, OnShowFindPasswordViewModel);
        // Clearing it means the settings page reopens without the find-password view.
        ChangePasswordViewModel = null;
        await base.OnDeactivateAsync(close, cancellationToken);
    }
    async Task OnShowFindPasswordViewModel(string t)
    {
        // Resolved from the container on each message and shown in place through
        // ChangePasswordViewModel.
        ChangePasswordViewModel = _lifetimeScope.Resolve<FindPasswordViewModel>();
        await ChangePasswordViewModel.ActivateAsync();
        if (ChangePasswordViewModel is FindPasswordViewModel vm)
        {
            // The boolean passed to the close action is ignored; any close clears the screen.
            vm.CloseAction = async b =>
            {
                ChangePasswordViewModel = null;
            };
        }
    }
}
