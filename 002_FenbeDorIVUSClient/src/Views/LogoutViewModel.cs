/*
 * View model for the user's profile and logout window, seeded with the injected User. Activation
 * copies the user's nick name and avatar into bindable properties. SaveOrEditAsync switches
 * between viewing and editing the nick name. When leaving edit mode with a non-empty name, it
 * sends the name to the repository and broadcasts the change. LogoutAsync closes the screen with a
 * true result, and the avatar dialog updates AvatarUrl through a callback.
 */
using System.ComponentModel;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Core;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views;

public class LogoutViewModel : Screen, ITransientDependency
{
    private string _avatarUrl;
    private string _nickName;
    private bool _isInEdit;
    private readonly IUserRepository _userRepository;
    private readonly IEventAggregator _eventAggregator;
    private readonly MessageMediator _messageMediator;
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;

    public string AvatarUrl
    {
        get => _avatarUrl;
        set
        {
            if (string.Equals(_avatarUrl, value, StringComparison.Ordinal)) return;

            _avatarUrl = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvatarUrl)));
        }
    }

    public string NickName
    {
        get => _nickName;
        set
        {
            if (string.Equals(_nickName, value, StringComparison.Ordinal)) return;

            _nickName = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(NickName)));
        }
    }

    public bool IsInEdit
    {
        get => _isInEdit;
        set
        {
            if (_isInEdit == value) return;

            _isInEdit = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsInEdit)));
        }
    }

    /// <summary>
    /// This object is shared with whoever injected it: a successful save writes the new nick name
    /// back into it.
    /// </summary>
    public User _userInfo;

    public LogoutViewModel(User userInfo, 
        IUserRepository userRepository,
        IEventAggregator eventAggregator,
        MessageMediator messageMediator,
        ILifetimeScope lifetimeScope,
        IWindowManager windowManager)
    {
        _userRepository = userRepository;
        _userInfo = userInfo;
        _eventAggregator = eventAggregator;
        _messageMediator = messageMediator;
        _lifetimeScope = lifetimeScope;
        _windowManager = windowManager;
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        NickName = _userInfo.NickName;
        AvatarUrl = _userInfo.Avatar;
        return base.OnActivateAsync(cancellationToken);
    }

    public async Task SaveOrEditAsync()
    {
        // Saving happens only when leaving edit mode; entering edit mode goes straight to the
        // toggle below.
        if (IsInEdit && !string.IsNullOrEmpty(NickName))
        {
            // Every field except the nick name is resent from _userInfo as it currently stands.
            var result = await _userRepository.ModifyUserInfo(_userInfo.UserId, NickName, _userInfo.UserType, _userInfo.DeptId, _userInfo.Remark, _userInfo.Avatar);
            if (result.IsSuccess)
            {
                _userInfo.NickName = result.Data.NickName;
                await _messageMediator.DispathMessageAsync(MessageEventType.UpdateNickNameEvent, _userInfo.NickName);
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result.StatusMessage, MessageIcon.Warn));
            }
        }
        // Resets the bound text to the stored name, so a failed save or an empty name discards the
        // edit.
        NickName = _userInfo.NickName;
        // Runs on every call, so a failed save still leaves edit mode.
        IsInEdit = !IsInEdit;
    }

    public async Task LogoutAsync()
    {
        await TryCloseAsync(true);

    }

    public async Task ShowChangeAvatarViewAsync()
    {
        var vm = _lifetimeScope.Resolve<ChangeAvatarViewModel>();
        // The callback updates only the displayed URL; _userInfo.Avatar keeps its value.
        vm.UploadSuccessCallBack = url =>
        {
            AvatarUrl = url;
        };
        await _windowManager.ShowDialogAsync(vm);
    }
}
