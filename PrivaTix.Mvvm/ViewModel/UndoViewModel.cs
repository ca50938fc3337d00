namespace PrivaTix.Mvvm.ViewModel
{
  /// <summary>
  /// Base of the editors whose model is registered with the UndoManager while it is edited.
  /// </summary>
  public class UndoViewModel : ViewModelBase
  {
  }
}
