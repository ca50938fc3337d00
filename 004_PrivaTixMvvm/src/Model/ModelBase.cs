using PrivaTix.Mvvm.Notification;

namespace PrivaTix.Mvvm.Model
{
  /// <summary>
  /// Base of the bindable models; each model keeps its own change state.
  /// </summary>
  public class ModelBase : NotificationBase
  {
  }
}
