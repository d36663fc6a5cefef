// Stand-in for MvvmCross (core): the navigation service and the view presenter it drives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>The platform's display of view models (the Android stand-in implements it).</summary>
    public interface IMvxViewPresenter
    {
        /// <summary>Shows the view for the request; an MvxViewModelInstanceRequest carries its view model.</summary>
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
        void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint;
    }

    /// <summary>Base presenter keeping the handlers registered for presentation hint types.</summary>
    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers =
            new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();

        public abstract Task<bool> Show(MvxViewModelRequest request);
        public abstract Task<bool> Close(IMvxViewModel viewModel);

        /// <summary>Runs the handler of the hint's type (or of its nearest base type); false if none.</summary>
        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint) => HandlePresentationChange(hint);

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint
        {
            lock (_hintHandlers) _hintHandlers[typeof(THint)] = hint => action((THint)hint);
        }

        protected Task<bool> HandlePresentationChange(MvxPresentationHint hint)
        {
            for (var type = hint?.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                Func<MvxPresentationHint, Task<bool>> handler;
                lock (_hintHandlers) _hintHandlers.TryGetValue(type, out handler);
                if (handler != null) return handler(hint);
            }
            return Task.FromResult(false);
        }
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate(Type viewModelType);
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>
    /// Builds the view model (constructor injection, Prepare, Initialize started), hands the
    /// presenter an MvxViewModelInstanceRequest holding it, then waits for Initialize. The
    /// presenter is looked up in the container at each call, so it may be registered late.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxIoCProvider _ioc;
        private readonly IMvxViewModelLoader _loader;

        public MvxNavigationService(IMvxIoCProvider ioc, IMvxViewModelLoader loader)
        {
            _ioc = ioc;
            _loader = loader;
        }

        protected IMvxViewPresenter Presenter
        {
            get
            {
                if (_ioc.TryResolve<IMvxViewPresenter>(out var presenter)) return presenter;
                throw new Exceptions.MvxException("No IMvxViewPresenter is registered: run the setup first");
            }
        }

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel => Navigate(typeof(TViewModel));

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelInstanceRequest(typeof(TViewModel));
            request.ViewModelInstance = _loader.LoadViewModel(request, param);
            return Show(request);
        }

        public Task<bool> Navigate(Type viewModelType)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType);
            request.ViewModelInstance = _loader.LoadViewModel(request);
            return Show(request);
        }

        public Task<bool> Close(IMvxViewModel viewModel) => Presenter.Close(viewModel);

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter.ChangePresentation(hint);

        private async Task<bool> Show(MvxViewModelInstanceRequest request)
        {
            var shown = await Presenter.Show(request);
            if (request.ViewModelInstance.InitializeTask != null)
                await request.ViewModelInstance.InitializeTask;
            return shown;
        }
    }
}
