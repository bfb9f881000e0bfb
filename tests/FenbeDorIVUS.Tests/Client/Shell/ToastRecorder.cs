using Caliburn.Micro;
using FenbeDor.IVUS.Client;

namespace FenbeDorIVUS.Tests.Client.Shell
{
    /// <summary>Records the toasts published while no shell (whose toast is a WPF window) listens.</summary>
    public class ToastRecorder : IHandle<ToastMsg>
    {
        public List<ToastMsg> Toasts { get; } = new();

        public ToastRecorder(IEventAggregator events) => events.SubscribeOnPublishedThread(this);

        public Task HandleAsync(ToastMsg message, CancellationToken cancellationToken)
        {
            Toasts.Add(message);
            return Task.CompletedTask;
        }
    }
}
