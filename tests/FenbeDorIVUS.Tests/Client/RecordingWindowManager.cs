using Caliburn.Micro;

namespace FenbeDorIVUS.Tests.Client
{
    /// <summary>
    /// Put in the WPF window manager's place by the tests: activates the model as the real one does, records what was
    /// shown, and answers a dialog through OnDialog (null when unset).
    /// </summary>
    public class RecordingWindowManager : IWindowManager
    {
        public List<object> Shown { get; } = new();
        public Func<object, bool?> OnDialog { get; set; }

        public T Last<T>() => Shown.OfType<T>().LastOrDefault();

        public async Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            await ShowWindowAsync(rootModel, context, settings);
            return OnDialog?.Invoke(rootModel);
        }

        public async Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            Shown.Add(rootModel);
            await ScreenExtensions.TryActivateAsync(rootModel);
        }
    }
}
