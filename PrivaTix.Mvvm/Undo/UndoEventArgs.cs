/*
 * Carries one property change of an object: its property, old value and new value.
 */
using System;

namespace PrivaTix.Mvvm.Undo
{
  public class UndoEventArgs : EventArgs
  {
    public object Object { get; set; }

    public string PropertyName { get; set; }

    public object OldValue { get; set; }

    public object NewValue { get; set; }
  }
}
