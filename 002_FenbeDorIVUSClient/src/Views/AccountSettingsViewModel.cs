/*
 * Backs the account settings page with the signed-in user's avatar, nickname and mobile number. On
 * each activation it copies these from the injected User and subscribes to nickname update
 * messages through the MessageMediator. Deactivation removes that subscription, so an inactive
 * page gets no updates. Avatar changes come back from the ChangeAvatarViewModel dialog through a
 * callback. The find-password request is sent as a mediator message rather than opening a window
 * here.
 */
using Autofac;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using System.ComponentModel;

namespace FenbeDor.IVUS.Client.Views;

public class AccountSettingsViewModel : Screen, ISettingsModule, IHaveIndex
{
    /// <summary>
    /// Left at the default 0, while the basic and About modules start at 1 and 2.
    /// </summary>
    private int index;
    private string avatarUrl;
    private string nickName;
    private string mobile;
    private readonly IEventAggregator _eventAggregator;
    private readonly ILifetimeScope _lifetimeScope;
    private readonly IWindowManager _windowManager;
    private readonly IUserRepository _userRepository;
    private readonly MessageMediator _messageMediator;
    private readonly User _userInfo;
    public int Index
    {
        get
        {
            return this.index;
        }
        set
        {
            if (this.index == value)
            {
                return;
            }
            this.index = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
        }
    }

    public string AvatarUrl
    {
        get
        {
            return this.avatarUrl;
        }
        set
        {
            if (string.Equals(this.avatarUrl, value, StringComparison.Ordinal))
            {
                return;
            }
            this.avatarUrl = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvatarUrl)));
        }
    }

    public string NickName
    {
        get
        {
            return this.nickName;
        }
        set
        {
            if (string.Equals(this.nickName, value, StringComparison.Ordinal))
            {
                return;
            }
            this.nickName = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(NickName)));
        }
    }

    public string Mobile
    {
        get
        {
            return this.mobile;
        }
        set
        {
            if (string.Equals(this.mobile, value, StringComparison.Ordinal))
            {
                return;
            }
            this.mobile = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Mobile)));
        }
    }

    public AccountSettingsViewModel(IEventAggregator eventAggregator, ILifetimeScope lifetimeScope, IWindowManager windowManager, IUserRepository userRepository, MessageMediator messageMediator, User userInfo)
    {
        DisplayName = "账号设置";
        this._eventAggregator = eventAggregator;
        this._lifetimeScope = lifetimeScope;
        this._windowManager = windowManager;
        this._userRepository = userRepository;
        this._messageMediator = messageMediator;
        this._userInfo = userInfo;
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        InitUserInfo(_userInfo);
        // The listener is added on every activation and removed on every deactivation, so the two
        // calls must stay paired to keep one registration per active period.
        _messageMediator.AddListener<string>(MessageEventType.UpdateNickNameEvent, new MessageMediator.Act<string>(OnUpdateNickName));
        return base.OnActivateAsync(cancellationToken);
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // A new delegate over the same method and instance compares equal, under .NET delegate
        // equality, to the one added in OnActivateAsync.
        _messageMediator.RemoveListener<string>(MessageEventType.UpdateNickNameEvent, new MessageMediator.Act<string>(OnUpdateNickName));
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    private void InitUserInfo(User user)
    {
        AvatarUrl = user.Avatar;
        NickName = user.NickName;
        Mobile = user.Mobile;
    }

    /// <summary>
    /// Its signature matches MessageMediator.Act&lt;string&gt;, as the subscription requires;
    /// awaiting the completed task only makes the method async and adds no wait.
    /// </summary>
    public async Task OnUpdateNickName(string str)
    {
        NickName = str;
        await Task.CompletedTask;
    }

    public async Task ShowChangeAvatarViewAsync()
    {
        var changeAvatarViewModel = this._lifetimeScope.Resolve<ChangeAvatarViewModel>();
        // The dialog invokes this only after both the upload and the profile update succeed, so
        // AvatarUrl here changes only then.
        changeAvatarViewModel.UploadSuccessCallBack = (Action<string>)delegate (string url)
        {
            this.AvatarUrl = url;
        };
        // Awaited, so this method finishes only when the avatar dialog closes.
        await this._windowManager.ShowDialogAsync(changeAvatarViewModel);
    }

    public async Task ShowFindPasswordViewAsync()
    {
        // The empty string is only a payload; whichever listener handles ShowFindPasswordViewModel
        // decides what happens next.
        await _messageMediator.DispathMessageAsync<string>(MessageEventType.ShowFindPasswordViewModel, string.Empty);
    }

    public async Task SaveChangesAsync()
    {
    }
}
