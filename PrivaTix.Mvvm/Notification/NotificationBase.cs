/*
 * Base class raising two events: PropertyChanged for binding, and UndoPropertyChanged, whose
 * UndoEventArgs carry the sender, property name, old value and new value. Derived classes call the
 * protected raise methods. Handler exceptions are logged as fatal and swallowed, so a throwing
 * subscriber skips later subscribers.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using PrivaTix.Mvvm.Undo;

using NLog;

namespace PrivaTix.Mvvm.Notification
{
  [DataContract]
  public class NotificationBase : INotifyPropertyChanged
  {
    #region Logging
    private Logger logger = LogManager.GetCurrentClassLogger();
    #endregion
    #region PropertyChangedEventHandler
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
      try
      {
        // Copying to a local stops an unsubscribe between the null check and the call from causing
        // a null reference.
        var handler = PropertyChanged;
        if (handler != null)
        {
          handler(this, new PropertyChangedEventArgs(propertyName));
        }
      }
      catch (Exception ex)
      {
        logger.Fatal(ex.Message);
      }
    }
    #endregion
    #region UndoPropertyChangedEventHandler
    public event EventHandler<UndoEventArgs> UndoPropertyChanged;

    protected void RaiseUndoPropertyChanged(string propertyName, object oldValue, object newValue)
    {
      try
      {
        var handler = UndoPropertyChanged;
        if (handler != null)
        {
          handler(this, new UndoEventArgs { Object = this, PropertyName = propertyName, OldValue = oldValue, NewValue = newValue });
        }
      }
      catch (Exception ex)
      {
        logger.Fatal(ex.Message);
      }
    }
    #endregion
  }
}
