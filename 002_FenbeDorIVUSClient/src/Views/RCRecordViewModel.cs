/*
 * Shell module screen that loads meeting records from the conduit repository each time it is
 * activated and empties them when deactivated. OnActivateAsync raises IsLoading and runs
 * GetConsultationList on a background task between two short delays. GetConsultationList clears
 * DataSource first, then fills it from the first page of results only when the response has the
 * success status. DataSource is shared between activation and deactivation, so each visit starts
 * from an empty list. UserInfo is set once from the injected user and exposed for binding.
 */
using System.ComponentModel;
using Caliburn.Micro;
using FenbeDor.IVUS.ApiServices;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.Client.Views;

public class RCRecordViewModel : Screen, IShellModule, IHaveIndex, IHaveIcon
{
    private bool _isLoading;

    private int _index = 2;

    public int Index
    {
        get => _index;
        set
        {
            if (_index == value)
            {
                return;
            }

            _index = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Index)));
        }
    }

    private string _icon = "\uE6AB";

    public string Icon
    {
        get => _icon;
        set
        {
            if (string.Equals(_icon, value, StringComparison.Ordinal))
            {
                return;
            }

            _icon = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Icon)));
        }
    }

    private readonly IConduitRepository _conduitRepository;

    /// <summary>
    /// The collection is created up front, so Clear and AddRange have an instance to work on before
    /// any load.
    /// </summary>
    private BindableCollection<MeetRecord> _dataSource = new BindableCollection<MeetRecord>();

    public BindableCollection<MeetRecord> DataSource
    {
        get => _dataSource;
        set
        {
            if (Equals(_dataSource, value))
            {
                return;
            }

            _dataSource = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataSource)));
        }
    }

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            if (_isLoading == value)
            {
                return;
            }

            _isLoading = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
        }
    }

    private User _userInfo;
    public User UserInfo
    {
        get => _userInfo;
        set
        {
            if (Equals(_userInfo, value))
            {
                return;
            }

            _userInfo = value;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(UserInfo)));
        }
    }

    public RCRecordViewModel(IConduitRepository conduitRepository,User userInfo)
    {
        DisplayName = "远程协助记录";
        _conduitRepository = conduitRepository;
        UserInfo= userInfo;
    }

    /// <summary>
    /// IsLoading stays true while the records load, and for at least about one second because of
    /// the two 500 ms delays around the load.
    /// </summary>
    protected override async Task OnActivateAsync(CancellationToken cancellationToken)
    {
        await base.OnActivateAsync(cancellationToken);

        IsLoading = true;
        await Task.Delay(500);
        // This await returns when the records have arrived or the request has failed.
        await Task.Run(() =>
        {
            // Caliburn.Micro's BindableCollection sends its change notifications to the UI thread,
            // which lets the fetch clear and fill DataSource from inside Task.Run.
            return GetConsultationList();
        });
        await Task.Delay(500);
        IsLoading = false;
    }

    protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
    {
        // Clearing on deactivation drops the loaded records, so a later activation shows only
        // freshly fetched data. The null check covers DataSource having been set to null through
        // its setter.
        DataSource?.Clear();

        return base.OnDeactivateAsync(close, cancellationToken);
    }

    /// <summary>
    /// Fetches at most 100 records from offset 0; any status other than "000000", or a failed
    /// request, leaves the list empty.
    /// </summary>
    private async Task GetConsultationList()
    {
        // The list is emptied before the request, so a failed or unsuccessful response leaves no
        // records from an earlier load.
        DataSource.Clear();
        try
        {
            var res = await _conduitRepository.GetConRecordAsync(0, 100);
            // The null-conditional check means a null response is treated like any non-success
            // status.
            if (res?.StatusCode == "000000")
            {
                if (res?.Data != null)
                {
                    // Items are appended in the order the service returns them.
                    DataSource.AddRange(res.Data.Items);
                }
            }
        }
        catch (Exception)
        {
            // 请求失败（网络、超时）：列表留空
        }
    }
}
