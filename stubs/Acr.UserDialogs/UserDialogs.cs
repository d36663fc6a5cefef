// Stand-in for the Acr.UserDialogs package: the alerts and confirmations the app shows. Each is
// held open on the stand-in device (Android.StandIn.Device.Dialogs) until the device's user
// answers it with one of its button texts; then the callback runs or the task completes.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;

namespace Acr.UserDialogs
{
    public class AlertConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;
        public string CancelText { get; set; } = DefaultCancelText;
        /// <summary>Gets true when the OK text is chosen.</summary>
        public Action<bool> OnAction { get; set; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
    }

    public static class UserDialogs
    {
        private static Func<object> _topActivity;

        /// <summary>
        /// The real package needs the current top activity on Android; the stand-in device shows
        /// dialogs itself, so the function is only kept (see <see cref="TopActivity"/>).
        /// </summary>
        public static void Init(Func<object> topActivity) => _topActivity = topActivity;

        /// <summary>The activity the dialogs attach to, as given to Init (null before Init).</summary>
        public static object TopActivity => _topActivity?.Invoke();

        public static IUserDialogs Instance { get; set; } = new DeviceUserDialogs();
    }

    /// <summary>Dialogs held open on the stand-in device until its user answers.</summary>
    public class DeviceUserDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null)
            => Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? AlertConfig.DefaultOkText });

        public IDisposable Alert(AlertConfig config)
            => Show(config.Title, config.Message, new[] { config.OkText }, _ => config.OnAction?.Invoke());

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var done = new TaskCompletionSource<bool>();
            var dialog = Show(title, message, new[] { okText ?? AlertConfig.DefaultOkText }, _ => done.TrySetResult(true));
            cancelToken?.Register(() => { dialog.Dispose(); done.TrySetCanceled(); });
            return done.Task;
        }

        public IDisposable Confirm(ConfirmConfig config)
            => Show(config.Title, config.Message, new[] { config.CancelText, config.OkText },
                    answer => config.OnAction?.Invoke(answer == config.OkText));

        /// <summary>Like Acr's Android dialogs, they can't be cancelled with back: they must be answered.</summary>
        private static Dismissal Show(string title, string message, string[] buttons, Action<string> onAnswer)
        {
            var dialog = new DeviceDialog { Kind = "alert", Cancelable = false, Title = title, Message = message, OnAnswer = onAnswer };
            dialog.Buttons.AddRange(buttons);
            Device.Show(dialog);
            return new Dismissal(dialog);
        }

        /// <summary>Disposing the returned handle takes the dialog off the screen unanswered.</summary>
        private sealed class Dismissal : IDisposable
        {
            private readonly DeviceDialog _dialog;
            public Dismissal(DeviceDialog dialog) { _dialog = dialog; }
            public void Dispose() { lock (Device.Dialogs) Device.Dialogs.Remove(_dialog); }
        }
    }
}
