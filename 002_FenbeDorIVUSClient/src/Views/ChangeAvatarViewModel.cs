/*
 * Runs the avatar change dialog: the user picks an image file, uploads it, and the returned URL is
 * saved to the profile. SelectAvatarEvent fills AvatarPath and shows the upload button.
 * UploadAvatarEvent uploads the file and calls ModifyUserInfo with the new URL. On success it
 * updates the shared User, invokes the opener's callback and shows a toast. A failure at either
 * step shows the returned status message instead.
 */
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Views;
using FenbeDor.IVUS.Core;
using System.ComponentModel;
using System.Windows;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Views;

public class ChangeAvatarViewModel : Screen, ITransientDependency
{
    private string avatarPath;
    private bool isShowUploadButton;
    private Action<string> uploadSuccessCallBack;
    private readonly IUserRepository _userRepository;
    private readonly IEventAggregator _eventAggregator;
    private readonly User _userInfo;
    public string AvatarPath
    {
        get
        {
            return this.avatarPath;
        }
        set
        {
            if (string.Equals(this.avatarPath, value, StringComparison.Ordinal))
            {
                return;
            }
            this.avatarPath = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvatarPath)));
        }
    }

    public bool IsShowUploadButton
    {
        get
        {
            return this.isShowUploadButton;
        }
        set
        {
            if (this.isShowUploadButton == value)
            {
                return;
            }
            this.isShowUploadButton = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowUploadButton)));
        }
    }

    public Action<string> UploadSuccessCallBack
    {
        get
        {
            return this.uploadSuccessCallBack;
        }
        set
        {
            if (object.Equals(this.uploadSuccessCallBack, value))
            {
                return;
            }
            this.uploadSuccessCallBack = value;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(UploadSuccessCallBack)));
        }
    }

    public ChangeAvatarViewModel(IUserRepository userRepository, IEventAggregator eventAggregator, User user)
    {
        // Hidden at first so the upload is offered only after a file is picked.
        IsShowUploadButton = false;
        this._userInfo = user;
        this._userRepository = userRepository;
        this._eventAggregator = eventAggregator;
    }

    protected override Task OnActivateAsync(CancellationToken cancellationToken)
    {
        // Starts from the user's current avatar value; SelectAvatarEvent later replaces it with a
        // local file path.
        AvatarPath = _userInfo.Avatar;
        return base.OnActivateAsync(cancellationToken);
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // Drops the opener's closure so it is not kept or invoked after the dialog closes.
        UploadSuccessCallBack = null;
        return base.OnDeactivateAsync(close, cancellationToken);
    }

    public async Task UploadAvatarEvent()
    {
        // Hiding the button first keeps a second click from starting another upload while this one
        // runs.
        IsShowUploadButton = false;
        // The upload runs on a thread-pool thread so the dialog stays responsive while it waits.
        var reponse = await Task.Run(async () => await _userRepository.UploadFile(UploadModeEnum.Image, AvatarPath));
        if (reponse.IsSuccess)
        {
            // Every other profile field is resent unchanged from the cached User; only the avatar
            // URL is new.
            var r = await _userRepository.ModifyUserInfo(_userInfo.UserId, _userInfo.NickName, _userInfo.UserType,
                _userInfo.DeptId, _userInfo.Remark, reponse.Data.Url);
            if (r.IsSuccess)
            {
                // The cached User is updated only after both calls succeed, so a failed profile
                // update leaves its avatar as it was.
                _userInfo.Avatar = reponse.Data.Url;
                UploadSuccessCallBack?.Invoke(reponse.Data.Url);
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("头像上传成功", MessageIcon.Success));
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(r.StatusMessage, MessageIcon.Error));
            }
        }
        else
        {
            await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(reponse.StatusMessage, MessageIcon.Error));
        }
    }

    public void SelectAvatarEvent()
    {
        var openFileDialog = new System.Windows.Forms.OpenFileDialog();
        openFileDialog.Title = "选择图片";
        openFileDialog.Filter = "All Image Files|*.jpg;*.png;*.jpeg|jpg文件|*.jpg|png文件|*.png|jpeg文件|*.jpeg";
        openFileDialog.FileName = string.Empty;
        // On cancel nothing changes, and the upload button keeps its current state.
        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
        {
            return;
        }
        AvatarPath  = openFileDialog.FileName;
        IsShowUploadButton = true;
    }
}
