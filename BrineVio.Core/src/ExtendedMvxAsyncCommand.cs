using MvvmCross.Commands;
using BrineVio.Core.Helpers;
using System;
using System.Threading.Tasks;

namespace BrineVio.Core
{
    /// <summary>
    /// A utility class to encapsulate async actions as MvxCommands.
    /// </summary>
    public class ExtendedMvxAsyncCommand : MvxCommand
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command class.
        /// </summary>
        /// <param name="execute">The delegate to execute when Execute is called on the command.</param>
        public ExtendedMvxAsyncCommand(Func<Task> execute)
            : base(
                  execute: () => execute().DiscardTask(),
                  canExecute: s_canExecute)
        {
        }

        /// <summary>
        /// The command always reports it can execute, so bound controls stay enabled even while an
        /// earlier task is still running.
        /// </summary>
        private static readonly Func<bool> s_canExecute = () => true;

        #endregion Constructors
    }

    /// <summary>
    /// Generic form of the command above: the command parameter is passed to the delegate, and
    /// can-execute is always true.
    /// </summary>
    public class ExtendedMvxAsyncCommand<T> : MvxCommand<T>
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the command class.
        /// </summary>
        /// <param name="execute">The delegate to execute when Execute is called on the command.</param>
        public ExtendedMvxAsyncCommand(Func<T, Task> execute)
            : base(
                execute: arg => execute(arg).DiscardTask(),
                canExecute: s_canExecute)
        {
        }

        /// <summary>
        /// Ignores the parameter and always allows execution, including when the parameter is null.
        /// </summary>
        private static readonly Func<T, bool> s_canExecute = arg => true;

        #endregion Constructors
    }
}
