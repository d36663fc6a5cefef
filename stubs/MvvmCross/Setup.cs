// Stand-in for MvvmCross (core): the setup that builds the container, the presenter and the app.
using System;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    /// <summary>
    /// Initialize() runs once: a fresh container with the core services (IMvxLog, IMvxMessenger,
    /// IMvxViewModelLoader, IMvxNavigationService, IMvxFileStore, IMvxLocationWatcher, and the
    /// container itself as IMvxIoCProvider), then InitializeFirstChance, the presenter
    /// (registered as IMvxViewPresenter), the app (registered as IMvxApplication, then its
    /// Initialize()), and InitializeLastChance. Starting is left to IMvxAppStart.StartAsync.
    /// </summary>
    public abstract class MvxSetup
    {
        private readonly object _gate = new object();

        public bool IsInitialized { get; private set; }

        public void Initialize()
        {
            lock (_gate)
            {
                if (IsInitialized) return;
                var ioc = Mvx.InitializeIoC();
                InitializeFirstChance(ioc);
                ioc.RegisterSingleton<IMvxViewPresenter>(CreateViewPresenter());
                var app = CreateApp(ioc);
                ioc.RegisterSingleton<IMvxApplication>(app);
                app.Initialize();
                InitializeLastChance(ioc);
                IsInitialized = true;
            }
        }

        /// <summary>Platform services that the app's Initialize may need; may replace core ones.</summary>
        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) { }

        protected abstract IMvxViewPresenter CreateViewPresenter();

        /// <summary>The application object (e.g. iocProvider.IoCConstruct/// <summary>The application, built by default through the container.</summary>lt;TApp/// <summary>The application, built by default through the container.</summary>gt;()).</summary>
        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        /// <summary>Registrations that come after the app's own.</summary>
        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider) { }
    }
}
