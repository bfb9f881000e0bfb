/*
 * IMessenger message carrying device ids; it keeps the caller's array itself.
 */
namespace FenbeDor.IVUS.Client
{
    public class ChangeSignalMsg : IMessenger
    {
        public int[] DeviceIds { get; set; }
        public ChangeSignalMsg(int[] ints)
        {
            DeviceIds = ints;
        }
    }
}
