/*
 * Wraps a parameterless action and an optional predicate as a WPF ICommand, ignoring the command
 * parameter. CanExecuteChanged is forwarded to CommandManager.RequerySuggested only when a
 * predicate exists. The constructor logs and rethrows, while every other member logs exceptions as
 * fatal and swallows them.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

using NLog;

namespace PrivaTix.Mvvm.Commanding
{
  public class RelayCommand : ICommand
  {
    #region Member Variables
    private Logger logger = LogManager.GetCurrentClassLogger();

    private readonly Func<bool> _canExecute;

    private readonly Action _execute;
    #endregion

    #region Constructor
    public RelayCommand(Action execute) : this(execute, null)
    {
    }

    public RelayCommand(Action execute, Func<bool> canExecute)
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
      catch (Exception ex)
      {
        // A command without an action is refused: the error is logged and passed on.
        logger.Fatal(ex.Message);
        throw;
      }
    }
    #endregion

    #region ICommand Members
    public event EventHandler CanExecuteChanged
    {
      add
      {
        try
        {
          // Without a predicate CanExecute is constant, so no handler is attached; remove mirrors
          // add to keep subscriptions balanced.
          if (_canExecute != null)
          {
            CommandManager.RequerySuggested += value;
          }
        }
        catch (Exception ex)
        {
          logger.Fatal(ex.Message);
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
        catch (Exception ex)
        {
          logger.Fatal(ex.Message);
        }
      }
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter)
    {
      try
      {
        if (_canExecute != null)
        {
          return _canExecute();
        }
        else
        {
          return true;
        }
      }
      catch (Exception ex)
      {
        logger.Fatal(ex.Message);
        // A throwing predicate disables the command instead of propagating the error.
        return false;
      }
    }

    public void Execute(object parameter)
    {
      try
      {
        // Exceptions from the action are logged and never reach the caller.
        _execute();
      }
      catch (Exception ex)
      {
        logger.Fatal(ex.Message);
      }
    }

    public void RaiseCanExecuteChanged()
    {
      try
      {
        // This is static, so WPF re-queries every command, not just this one.
        CommandManager.InvalidateRequerySuggested();
      }
      catch (Exception ex)
      {
        logger.Fatal(ex.Message);
      }
    }
    #endregion
  }
}
