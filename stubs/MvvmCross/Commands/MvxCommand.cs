// Stand-in for MvvmCross (not served here): ICommand implementations for view models, plain and
// async. CanExecuteChanged is raised on the UI thread.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Base;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
    }

    /// <summary>
    /// This stub has no cancellation. MvvmCross' async command interface also declares Cancel, and
    /// its commands take execute functions that receive a CancellationToken.
    /// </summary>
    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            MvxMainThread.Run(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// A command parameter of the wrong type is converted: XAML passes strings, e.g. "2" to a
        /// command of int.
        /// </summary>
        protected static T ConvertParameter<T>(object parameter)
        {
            if (parameter is T typed)
            {
                return typed;
            }

            if (parameter == null)
            {
                return default;
            }

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                return (T)Enum.Parse(target, parameter.ToString(), true);
            }

            return (T)Convert.ChangeType(parameter, target, CultureInfo.InvariantCulture);
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(ConvertParameter<T>(parameter)) ?? true;

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(ConvertParameter<T>(parameter));
            }
        }
    }

    /// <summary>
    /// Runs a task per execution. Unless concurrent executions are allowed, CanExecute is false while
    /// one runs and further executions are dropped.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public bool IsRunning => Volatile.Read(ref _running) > 0;

        protected abstract bool CanExecuteImpl(object parameter);

        protected abstract Task ExecuteImpl(object parameter);

        public bool CanExecute(object parameter)
        {
            if (!_allowConcurrentExecutions && IsRunning)
            {
                return false;
            }

            return CanExecuteImpl(parameter);
        }

        /// <summary>
        /// Like any ICommand handler, an exception from the task is thrown on (not swallowed).
        /// </summary>
        public async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteImpl(parameter);
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => _canExecute?.Invoke() ?? true;

        protected override Task ExecuteImpl(object parameter) => _execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        protected override bool CanExecuteImpl(object parameter) => _canExecute?.Invoke(ConvertParameter<T>(parameter)) ?? true;

        protected override Task ExecuteImpl(object parameter) => _execute(ConvertParameter<T>(parameter));
    }
}
