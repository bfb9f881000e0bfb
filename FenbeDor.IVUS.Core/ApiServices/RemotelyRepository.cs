namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 远程设备接口（客户端只注入，未调用成员）
    /// </summary>
    public interface IRemotelyRepository
    {
    }

    /// <summary>
    /// Has no members, so this class carries no behavior.
    /// </summary>
    public class RemotelyRepository : IRemotelyRepository
    {
    }
}
