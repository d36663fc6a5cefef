// Stand-in for MvvmCross for Android (the platform): MvxActivity (view model, binding context,
// SetContentView that binds the layout, view-model lifecycle), MvxSplashScreenActivity (runs
// the app's Setup, then IMvxAppStart), the view presenter (opens the activity whose ViewModel
// property has the view model's type), IMvxAndroidCurrentTopActivity and MvxAndroidSetup<TApp>.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using AndroidX.AppCompat.App;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The device's top activity.</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => Device.TopActivity;
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>An activity showing a view model: the view model is the data context of the layout
    /// set by SetContentView(int), whose MvxBind attributes are bound to it.</summary>
    public class MvxActivity : AppCompatActivity, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        public MvxActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }
        IMvxBindingContext IMvxBindingContextOwner.BindingContext { get => BindingContext; set => BindingContext = (IMvxAndroidBindingContext)value; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set { DataContext = value; OnViewModelSet(); }
        }

        protected virtual void OnViewModelSet() { }

        public override void SetContentView(int layoutResId) => SetContentView(BindingContext.BindingInflate(layoutResId, null));

        /// <summary>Takes the view model the presenter prepared for this activity, else loads one of its ViewModel type.</summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (ViewModel == null)
            {
                var viewModel = MvxAndroidViewPresenter.TakeViewModel(Intent);
                var type = MvxAndroidViewPresenter.ViewModelTypeOf(GetType());
                if (viewModel == null && type != null && !type.IsAbstract && Mvx.IoCProvider.TryResolve<IMvxViewModelLoader>(out var loader))
                    viewModel = loader.LoadViewModel(new MvxViewModelRequest(type));
                if (viewModel != null) ViewModel = viewModel;
            }
            ViewModel?.ViewCreated();
        }

        protected override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        protected override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        protected override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        protected override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
            BindingContext.ClearAllBindings();
        }
    }

    /// <summary>The launcher: on create it runs the app's Setup (once per run of the app), shows its
    /// layout, and once the work its OnCreate started (e.g. async database setup) is done and it is
    /// resumed, it starts the app (IMvxAppStart.StartAsync); when the app is already started it finishes.</summary>
    public abstract class MvxSplashScreenActivity : MvxActivity
    {
        public const int NoContent = 0;
        readonly int _resourceId;
        StartupContext _startup;
        bool _resumed, _startRequested;
        Bundle _bundle;

        protected MvxSplashScreenActivity(int resourceId = NoContent) { _resourceId = resourceId; }

        protected override void OnCreate(Bundle bundle)
        {
            _bundle = bundle;
            MvxAndroidSetupSingleton.EnsureInitialized(this);
            base.OnCreate(bundle);
            if (_resourceId != NoContent) SetContentView(_resourceId);
            // What the launcher's OnCreate starts after this (async void work) is counted, so the
            // app starts after it, as MvvmCross's setup ends after it on a real device.
            _startup = new StartupContext(SynchronizationContext.Current, RequestStart);
            SynchronizationContext.SetSynchronizationContext(_startup);
        }

        protected override void OnResume()
        {
            if (_startup != null && SynchronizationContext.Current == _startup) SynchronizationContext.SetSynchronizationContext(_startup.Inner);
            base.OnResume();
            _resumed = true;
            RequestStart();
        }

        void RequestStart()
        {
            if (!_resumed || _startRequested || (_startup != null && _startup.Pending > 0)) return;
            _startRequested = true;
            Device.Post(async () => await RunAppStartAsync(_bundle));
        }

        protected virtual async Task RunAppStartAsync(Bundle bundle)
        {
            if (!Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var startup)) return;
            if (!startup.IsStarted) await startup.StartAsync(GetAppStartHint(bundle));
            else Finish();
        }

        protected virtual object GetAppStartHint(object hint = null) => null;

        /// <summary>Passes everything to the UI context and counts the async-void operations begun on it.</summary>
        sealed class StartupContext : SynchronizationContext
        {
            readonly Action _whenDone;
            int _pending;
            public StartupContext(SynchronizationContext inner, Action whenDone) { Inner = inner; _whenDone = whenDone; }
            public SynchronizationContext Inner { get; }
            public int Pending => Volatile.Read(ref _pending);
            public override void Post(SendOrPostCallback d, object state) => (Inner ?? new SynchronizationContext()).Post(d, state);
            public override void Send(SendOrPostCallback d, object state) => (Inner ?? new SynchronizationContext()).Send(d, state);
            public override void OperationStarted() { Interlocked.Increment(ref _pending); Inner?.OperationStarted(); }
            public override void OperationCompleted()
            {
                if (Interlocked.Decrement(ref _pending) == 0) Post(_ => _whenDone(), null);
                Inner?.OperationCompleted();
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter { }

    /// <summary>Shows a view model by starting the app's activity whose ViewModel property has its
    /// type, handing it that view model; Close finishes the activity showing it.</summary>
    public class MvxAndroidViewPresenter : MvxViewPresenter, IMvxAndroidViewPresenter
    {
        public const string ViewModelRequestKey = "MvxLaunchData";
        static readonly ConcurrentDictionary<string, IMvxViewModel> Pending = new ConcurrentDictionary<string, IMvxViewModel>();
        readonly Dictionary<Type, Type> _viewsByViewModel = new Dictionary<Type, Type>();

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            var views = androidViewAssemblies.SelectMany(a => a.GetTypes())
                .Where(t => typeof(MvxActivity).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && !typeof(MvxSplashScreenActivity).IsAssignableFrom(t));
            foreach (var view in views)
            {
                var viewModelType = ViewModelTypeOf(view);
                if (viewModelType == null || viewModelType == typeof(IMvxViewModel)) continue;
                // A view that declares the property itself wins over one that inherits it.
                if (!_viewsByViewModel.ContainsKey(viewModelType) || DeclaresViewModel(view)) _viewsByViewModel[viewModelType] = view;
            }
        }

        /// <summary>The type of the most derived ViewModel property of an activity type.</summary>
        public static Type ViewModelTypeOf(Type activityType)
        {
            for (var t = activityType; t != null && t != typeof(object); t = t.BaseType)
            {
                var p = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.PropertyType;
            }
            return null;
        }

        static bool DeclaresViewModel(Type t) => t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null;

        public Type FindViewType(Type viewModelType)
        {
            if (_viewsByViewModel.TryGetValue(viewModelType, out var view)) return view;
            return _viewsByViewModel.Where(kv => kv.Key.IsAssignableFrom(viewModelType))
                .OrderByDescending(kv => Depth(kv.Key)).Select(kv => kv.Value).FirstOrDefault()
                ?? throw new MvxException("No activity has a ViewModel property of type {0}", viewModelType.FullName);
        }

        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        /// <summary>The view model the presenter prepared for the activity started with this intent (once).</summary>
        public static IMvxViewModel TakeViewModel(Intent intent)
        {
            var key = intent?.GetStringExtra(ViewModelRequestKey);
            return key != null && Pending.TryRemove(key, out var viewModel) ? viewModel : null;
        }

        public override Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = FindViewType(request.ViewModelType);
            Device.RunOnUiThread(() =>
            {
                var from = (Context)Device.TopActivity ?? Application.Context;
                var intent = new Intent(from, viewType);
                if (request is MvxViewModelInstanceRequest withInstance && withInstance.ViewModelInstance != null)
                {
                    var key = Guid.NewGuid().ToString("N");
                    Pending[key] = withInstance.ViewModelInstance;
                    intent.PutExtra(ViewModelRequestKey, key);
                }
                if (!(from is Activity)) intent.AddFlags(ActivityFlags.NewTask);
                from.StartActivity(intent);
            });
            return Task.FromResult(true);
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = Device.Activities.OfType<MvxActivity>().LastOrDefault(a => a.ViewModel == viewModel && !a.IsFinishing);
            if (activity == null) return Task.FromResult(false);
            Device.RunOnUiThread(activity.Finish);
            return Task.FromResult(true);
        }

        /// <summary>Back to the newest screen showing a view model of that type, as Android's
        /// ClearTop|SingleTop start of its activity: the activities above it finish and it comes to the
        /// front with the same view model. False when no screen shows one.</summary>
        public bool CloseUpTo(Type viewModelType)
        {
            var screen = Device.Activities.LastOrDefault(a => !a.IsFinishing && a is MvxActivity m && viewModelType.IsInstanceOfType(m.ViewModel));
            if (screen == null) return false;
            Device.RunOnUiThread(() =>
            {
                var from = Device.TopActivity ?? screen;
                from.StartActivity(new Intent(from, screen.GetType()).SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop));
            });
            return true;
        }
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>The Android setup: after the core's container it registers the top activity, the file
    /// store on the device's files dir and the GPS feed of the location watcher; the presenter; the
    /// binding registries (FillValueConverters, FillTargetFactories) in InitializeLastChance.</summary>
    public abstract class MvxAndroidSetup : MvxSetup
    {
        Action<double, double> _gpsFeed;

        public Context ApplicationContext { get; private set; }

        public void PlatformInitialize(Context context) => ApplicationContext = context?.ApplicationContext ?? context;

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            iocProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            iocProvider.RegisterSingleton<IMvxFileStore>(new MvxIoFileStore(Device.FilesDir));
            _gpsFeed = (latitude, longitude) => (iocProvider.Resolve<IMvxLocationWatcher>() as MvxLocationWatcher)?.OnLocation(latitude, longitude);
            Device.LocationChanged += _gpsFeed;
        }

        protected override IMvxViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);

        /// <summary>Where the presenter looks for activities: the setup's own assembly (the app).</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            MvxValueConverterRegistry.Current = new MvxValueConverterRegistry();
            MvxTargetBindingFactoryRegistry.Current = new MvxTargetBindingFactoryRegistry();
            FillValueConverters(MvxValueConverterRegistry.Current);
            FillTargetFactories(MvxTargetBindingFactoryRegistry.Current);
        }

        protected virtual void FillValueConverters(MvxValueConverterRegistry registry) { }
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }

        /// <summary>The app has ended (device quit): stop feeding this run's services.</summary>
        public virtual void Shutdown()
        {
            if (_gpsFeed != null) Device.LocationChanged -= _gpsFeed;
            _gpsFeed = null;
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider) => iocProvider.IoCConstruct<TApplication>();
    }

    /// <summary>The one setup of the running app: the class deriving from MvxAndroidSetup in the
    /// launcher's assembly (preferably named Setup), made and initialized on first use; a new run
    /// of the app on the device (after Quit) gets a new one.</summary>
    public static class MvxAndroidSetupSingleton
    {
        static readonly object Gate = new object();
        static MvxAndroidSetup _instance;
        static bool _hooked;

        public static MvxAndroidSetup EnsureInitialized(Context context)
        {
            lock (Gate)
            {
                if (_instance != null) return _instance;
                if (!_hooked) { Device.Stopped += Reset; _hooked = true; }
                var candidates = context.GetType().Assembly.GetTypes()
                    .Where(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters).ToList();
                var type = candidates.FirstOrDefault(t => t.Name == "Setup") ?? candidates.FirstOrDefault()
                    ?? throw new MvxException("No class deriving from MvxAndroidSetup in {0}", context.GetType().Assembly.GetName().Name);
                var setup = (MvxAndroidSetup)Activator.CreateInstance(type, true);
                setup.PlatformInitialize(context);
                setup.Initialize();
                return _instance = setup;
            }
        }

        public static void Reset()
        {
            lock (Gate)
            {
                _instance?.Shutdown();
                _instance = null;
            }
        }
    }
}
