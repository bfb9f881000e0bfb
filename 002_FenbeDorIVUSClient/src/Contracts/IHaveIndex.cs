namespace FenbeDor.IVUS.Client.Contracts
{
    /// <summary>
    /// 排序序号
    /// </summary>
    public interface IHaveIndex
    {
        int Index { get; }
    }

    /// <summary>
    /// 图标
    /// </summary>
    public interface IHaveIcon
    {
        string Icon { get; }
    }

    /// <summary>
    /// 主界面模块
    /// </summary>
    public interface IShellModule : IHaveIndex
    {
    }

    /// <summary>
    /// 设置页
    /// </summary>
    public interface ISettingsModule : IHaveIndex
    {
    }
}
