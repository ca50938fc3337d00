/*
 * Wraps a typed action, plus an optional predicate, as a WPF ICommand, casting the untyped
 * parameter to T before each call. CanExecuteChanged hands its subscribers to
 * CommandManager.RequerySuggested, so WPF decides when they fire. Each method and event accessor
 * catches exceptions and logs them as fatal through NLog; only the constructor rethrows.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using NLog;

namespace PrivaTix.Mvvm.Commanding
{
	public class RelayCommand<T> : ICommand
	{
		private readonly Action<T> _execute;

		private readonly Predicate<T> _canExecute;


		public event EventHandler CanExecuteChanged
		{
		    add
		    {
				try
				{
					// Without a predicate the command is always executable, so handlers are not
					// subscribed at all.
					if (_canExecute != null)
					{
						CommandManager.RequerySuggested += value;
					}
				}
				catch (Exception exception)
				{

				    logger.Fatal(exception.Message);
				}
		    }
		    remove
		    {
				try
				{
					if (_canExecute != null)
					{
						CommandManager.RequerySuggested -= value;

					}
				}
				catch (Exception exception)
				{

				    logger.Fatal(exception.Message);
				}
		    }
		}


		public RelayCommand(Action<T> execute) : this(execute, null)
		{
		}

		private Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Creates a new command. 
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <param name="canExecute">The execution status logic.</param>
		public RelayCommand(Action<T> execute, Predicate<T> canExecute)
		{
          try
		    {

			
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			_execute = execute;
			_canExecute = canExecute;

		    }
		    catch (Exception exception)
		    {
		        // A command without an action is refused: the error is logged and passed on.
		        logger.Fatal(exception.Message);
		        throw;
		    }

		}

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
           try
		    {

			if (_canExecute != null)
				return _canExecute((T) parameter);
			return true;

		    }
		    catch (Exception exception)
		    {

		        logger.Fatal(exception.Message);
                // A failing predicate or cast, such as a null parameter when T is int, disables
                // the command instead of throwing.
                return false;
		    }

		}

		public void Execute(object parameter)
		{
          try
		    {

			// Exceptions from the cast or the action are logged and swallowed, so callers never
			// see them.
			_execute((T) parameter);

		    }
		    catch (Exception exception)
		    {

		        logger.Fatal(exception.Message);
		    }

		}

		public void RaiseCanExecuteChanged()
		{
		    try
		    {

            // Asks WPF to requery every command, not only this one.
            CommandManager.InvalidateRequerySuggested();

		    }
		    catch (Exception exception)
		    {

		        logger.Fatal(exception.Message);
		    }
           
		}
	}
}
