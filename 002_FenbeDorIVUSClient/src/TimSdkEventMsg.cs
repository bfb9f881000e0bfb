/*
 * Two empty IMessenger types; a receiver can tell them apart only by type.
 */
namespace FenbeDor.IVUS.Client
{
    public class LineBusyMsg : IMessenger
    {
        public LineBusyMsg()
        {
        }
    }

    public class VoiceRejectMsg : IMessenger
    {
        public VoiceRejectMsg()
        {
        }
    }
}
