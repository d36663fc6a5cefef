using System.Threading.Tasks;
using Android.App;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using ZenveZa.Droid.Services;
using ZenveZa.Droid.Views.CustomBinding;
using ZenveZa.Droid.Views.CustomView;
using ZenveZa.Services;

namespace ZenveZa.Droid
{
    /// <summary>
    /// MvvmCross setup of the app: the Android services of the core (platform, image compression,
    /// progress bar), the displays of the core's progress and alert messages on the current screen,
    /// and the presenter's RandomNavigationHint (back to the screen of the hinted view model).
    /// </summary>
    public class Setup : MvxAndroidSetup<App>
    {
        MvxSubscriptionToken _progressToken, _alertToken;

        /// <summary>
        /// The screen in front and its view model, set by every BaseView when it resumes.
        /// </summary>
        public static Activity CurrentActivity { get; private set; }
        public static SACBaseViewModel CurrentViewModel { get; private set; }

        public static void updateContext(Activity activity, SACBaseViewModel viewModel)
        {
            CurrentActivity = activity;
            CurrentViewModel = viewModel;
        }

        /// <summary>
        /// The current screen; once it is closing, the top activity instead.
        /// </summary>
        public static Activity Screen => CurrentActivity != null && !CurrentActivity.IsFinishing && !CurrentActivity.IsDestroyed
            ? CurrentActivity
            : Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeFirstChance(iocProvider);
            iocProvider.RegisterSingleton<IPlatformService>(new PlatformService());
            iocProvider.RegisterSingleton<IRSCompress>(new RSCompress());
            iocProvider.RegisterSingleton<IProgessBarManager>(new ProgressBarManager());
        }

        protected override IMvxViewPresenter CreateViewPresenter()
        {
            var presenter = (MvxAndroidViewPresenter)base.CreateViewPresenter();
            // The screens above the hinted one close; when no screen shows it, it opens.
            presenter.AddPresentationHintHandler<RandomNavigationHint>(hint =>
                presenter.CloseUpTo(hint.NavigateToClassName)
                    ? Task.FromResult(true)
                    : presenter.Show(new MvxViewModelRequest(hint.NavigateToClassName)));
            return presenter;
        }

        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeLastChance(iocProvider);
            var messenger = iocProvider.Resolve<IMvxMessenger>();
            var progressBar = iocProvider.Resolve<IProgessBarManager>();
            // Delivered on the publisher's thread so the latest message decides, whatever thread
            // published it; the bar itself changes on the UI thread.
            _progressToken = messenger.Subscribe<SACProgressMessage>(message =>
            {
                if (message.WantToShow)
                    progressBar.ShowProgressBar(message);
                else
                    progressBar.DismissProgressBar();
            });
            _alertToken = messenger.SubscribeOnMainThread<SACAlertMessage>(ShowAlert);
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterCustomBindingFactory<CustomTextView>("VehicleColor", view => new VehicleColorViewBinding(view));
        }

        /// <summary>
        /// The alert stays until OK; then a screen that asked to close on dismissal closes.
        /// </summary>
        static void ShowAlert(SACAlertMessage message)
        {
            new AlertDialog.Builder(Screen)
                .SetTitle(message.Title)
                .SetMessage(message.Message)
                .SetCancelable(false)
                .SetPositiveButton("OK", (sender, e) => message.CloseScreen())
                .Show();
        }
    }

    /// <summary>
    /// The progress bar: a dialog with the message on the current screen until dismissed. Show and
    /// dismiss only record what is wanted; the UI thread then brings the dialog in line with the
    /// latest wish.
    /// </summary>
    public class ProgressBarManager : IProgessBarManager
    {
        readonly object _gate = new object();
        string _wanted;
        bool _show;
        Dialog _dialog;

        public void ShowProgressBar(SACProgressMessage progressMessage)
        {
            lock (_gate)
            {
                _show = true;
                _wanted = progressMessage.Message;
            }
            Setup.Screen?.RunOnUiThread(Apply);
        }

        public void DismissProgressBar()
        {
            lock (_gate)
                _show = false;
            Setup.Screen?.RunOnUiThread(Apply);
        }

        void Apply()
        {
            bool show;
            string message;
            lock (_gate)
            {
                show = _show;
                message = _wanted;
            }
            _dialog?.Dismiss();
            _dialog = null;
            if (!show)
                return;
            _dialog = new Dialog(Setup.Screen);
            _dialog.SetTitle(message);
            _dialog.Show();
        }
    }
}
