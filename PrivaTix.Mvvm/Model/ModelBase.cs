using PrivaTix.Mvvm.Notification;

namespace PrivaTix.Mvvm.Model
{
  /// <summary>
  /// Base of the bindable models: change notification through NotificationBase.
  /// </summary>
  public class ModelBase : NotificationBase
  {
  }
}
