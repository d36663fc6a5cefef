// Stand-in for MvvmCross (core): property-change base, view models and their lifecycle,
// navigation requests, the view-model loader, the application and its start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    /// <summary>INotifyPropertyChanged base. Events are raised at once on the calling thread.</summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(GetPropertyName(property));

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        /// <summary>One change with an empty property name: listeners refresh every property.</summary>
        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            // Unlike MvvmCross, which by default raises the event on the main thread through its
            // dispatcher, this stub calls every handler synchronously on the caller's thread, so
            // the task it returns has already completed.
            PropertyChanged?.Invoke(this, changedArgs);
            return Task.CompletedTask;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert) body = unary.Operand;
            if (body is MemberExpression member && member.Member is PropertyInfo)
                return member.Member.Name;
            throw new ArgumentException("The expression must name a property, as in () => Property", nameof(property));
        }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Prepare();
        Task Initialize();
        /// <summary>The running Initialize() started by the loader; completes even if it failed.</summary>
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<in TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public Task InitializeTask { get; set; }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public class MvxPresentationHint
    {
        public MvxPresentationHint()
        {
            Body = new Dictionary<string, string>();
        }

        public MvxPresentationHint(IDictionary<string, string> hints)
        {
            Body = hints ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Body { get; }
    }

    /// <summary>What a presenter is asked to show: a view-model type and presentation values.</summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
            PresentationValues = new Dictionary<string, string>();
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    /// <summary>A request that carries the view model already built for it by the navigation service.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType) { }

        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    /// <summary>Gives a view its view model for a request.</summary>
    public interface IMvxViewModelLoader
    {
        /// <summary>The request's instance if it carries one; otherwise a new view model, constructed
        /// through the container, prepared, with Initialize() started.</summary>
        IMvxViewModel LoadViewModel(MvxViewModelRequest request);
        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private readonly IMvxIoCProvider _ioc;

        public MvxViewModelLoader(IMvxIoCProvider ioc)
        {
            _ioc = ioc;
        }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;
            var viewModel = Construct(request);
            viewModel.Prepare();
            viewModel.InitializeTask = RunInitialize(viewModel);
            return viewModel;
        }

        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
                return instanceRequest.ViewModelInstance;
            var viewModel = Construct(request);
            if (!(viewModel is IMvxViewModel<TParameter> withParameter))
                throw new MvxException("{0} does not take a parameter of type {1}", request.ViewModelType.Name, typeof(TParameter).Name);
            viewModel.Prepare();
            withParameter.Prepare(param);
            viewModel.InitializeTask = RunInitialize(viewModel);
            return viewModel;
        }

        private IMvxViewModel Construct(MvxViewModelRequest request)
        {
            if (request?.ViewModelType == null || !typeof(IMvxViewModel).IsAssignableFrom(request.ViewModelType))
                throw new MvxException("Cannot load a view model for the request type {0}", request?.ViewModelType);
            return (IMvxViewModel)_ioc.IoCConstruct(request.ViewModelType);
        }

        // As MvvmCross's notify task: a failure of Initialize() is logged, not thrown at the awaiter.
        private Task RunInitialize(IMvxViewModel viewModel)
        {
            Task initialize;
            try
            {
                initialize = viewModel.Initialize() ?? Task.CompletedTask;
            }
            catch (Exception e)
            {
                initialize = Task.FromException(e);
            }
            return initialize.ContinueWith(t =>
            {
                if (t.IsFaulted && _ioc.TryResolve<IMvxLog>(out var log))
                    log.Error(t.Exception.GetBaseException(), "Initialize of " + viewModel.GetType().Name + " failed");
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>The creatable classes of the assembly the application class lives in.</summary>
        protected IEnumerable<Type> CreatableTypes() => CreatableTypes(GetType().Assembly);

        protected IEnumerable<Type> CreatableTypes(Assembly assembly) => assembly.CreatableTypes();
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    /// <summary>Shows the first view model; only the first StartAsync call does anything.</summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        private int _started;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }

        public bool IsStarted => Volatile.Read(ref _started) == 1;

        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _started, 1, 0) == 1) return;
            try
            {
                // Unlike MvvmCross, this stub goes straight to the first view model; its
                // IMvxApplication has no startup step to run first.
                await NavigateToFirstViewModel(hint);
            }
            catch
            {
                Interlocked.Exchange(ref _started, 0);
                throw;
            }
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);

        /// <summary>
        /// Unlike MvvmCross, this stub resets nothing on the application; it only clears the flag,
        /// so the next StartAsync navigates again.
        /// </summary>
        public virtual void ResetStart() => Interlocked.Exchange(ref _started, 0);
    }
}
