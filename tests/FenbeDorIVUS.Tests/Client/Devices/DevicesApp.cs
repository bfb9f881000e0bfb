using System.Reflection;
using Caliburn.Micro;
using FenbeDor.IVUS.Client;
using FenbeDor.IVUS.Client.Contracts;
using FenbeDor.IVUS.Client.Views;

namespace FenbeDorIVUS.Tests.Client.Devices
{
    /// <summary>The signed-in doctor, the shell's modules, the toasts shown and the dialogs answered as the user would.</summary>
    public abstract class DevicesApp : ClientApp, IHandle<ToastMsg>
    {
        protected readonly List<string> Toasts = new();

        public Task HandleAsync(ToastMsg message, CancellationToken cancellationToken)
        {
            lock (Toasts) Toasts.Add(message.Message);
            return Task.CompletedTask;
        }

        /// <summary>Signs in and returns the shell module, toasts recorded.</summary>
        protected async Task<T> SignedInModuleAsync<T>()
        {
            await SignInAsync();
            Get<IEventAggregator>().SubscribeOnPublishedThread(this);
            return Get<IEnumerable<IShellModule>>().OfType<T>().Single();
        }

        /// <summary>The verification dialog: the user types the code (null keeps the one shown) and presses Connect.</summary>
        protected void AnswerVerification(string verificationCode = null) => Windows.OnDialog = m =>
        {
            var dialog = (ConnectVerificationViewModel)m;
            dialog.VerificationCode = verificationCode ?? dialog.VerificationCode;
            dialog.Connect().GetAwaiter().GetResult();
            return dialog.DeviceId.HasValue;
        };

        /// <summary>A private step of a view model whose public entry takes a WPF type (MouseButtonEventArgs).</summary>
        protected static Task<T> Step<T>(object viewModel, string name, params object[] args) =>
            (Task<T>)viewModel.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, args);
    }
}
