// Stand-in for MvvmCross (core): commands. MvxCommand<T> converts the argument it is given
// (e.g. a long row id for an int command) with Convert.ChangeType.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxCommand<in T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public interface IMvxAsyncCommand<in T> : IMvxCommand<T>
    {
        Task ExecuteAsync(T parameter);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Turns a command argument into T: null gives default(T); convertible values
        /// (numbers, strings, enums) are converted; anything else is cast.</summary>
        internal static T ConvertParameter<T>(object parameter)
        {
            if (parameter == null) return default(T);
            if (parameter is T typed) return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                if (parameter is string name) return (T)Enum.Parse(target, name);
                return (T)Enum.ToObject(target, Convert.ChangeType(parameter, Enum.GetUnderlyingType(target)));
            }
            if (parameter is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return (T)Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
            return (T)parameter;
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();
        public bool CanExecute() => CanExecute(null);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute();
        }

        public void Execute() => Execute(null);
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanExecute(ConvertParameter<T>(parameter));
        public bool CanExecute() => CanExecute(null);
        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => Execute(ConvertParameter<T>(parameter));
        public void Execute() => Execute(null);

        public void Execute(T parameter)
        {
            if (CanExecute(parameter)) _execute(parameter);
        }
    }

    /// <summary>
    /// Async command base. Unless concurrent runs are allowed, it cannot execute while running.
    /// Execute(object) starts the run without waiting; a failure is rethrown like an async void.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => Volatile.Read(ref _running) > 0;

        protected bool CanRun => _allowConcurrentExecutions || !IsRunning;

        /// <summary>
        /// The body gets no cancellation token; the MvvmCross async commands also accept a body
        /// that takes a CancellationToken and offer Cancel(), which this stub does not.
        /// </summary>
        protected async Task Run(Func<Task> body)
        {
            Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged();
            try
            {
                await body();
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanRun && (_canExecute == null || _canExecute());
        public bool CanExecute() => CanExecute(null);

        public async void Execute(object parameter) => await ExecuteAsync(parameter);
        public void Execute() => Execute(null);

        public Task ExecuteAsync(object parameter = null)
            => CanExecute(parameter) ? Run(_execute) : Task.CompletedTask;
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>, IMvxAsyncCommand
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => CanExecute(ConvertParameter<T>(parameter));
        public bool CanExecute() => CanExecute(null);
        public bool CanExecute(T parameter) => CanRun && (_canExecute == null || _canExecute(parameter));

        public async void Execute(object parameter) => await ExecuteAsync(ConvertParameter<T>(parameter));
        public void Execute() => Execute(null);
        public void Execute(T parameter) => Execute((object)parameter);

        public Task ExecuteAsync(object parameter = null) => ExecuteAsync(ConvertParameter<T>(parameter));

        public Task ExecuteAsync(T parameter)
            => CanExecute(parameter) ? Run(() => _execute(parameter)) : Task.CompletedTask;
    }
}
