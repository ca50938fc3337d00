/*
 * Snapshots are keyed by the object's own Equals and GetHashCode, so two objects that compare
 * equal share one snapshot. Nothing here is locked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrivaTix.Mvvm.Undo
{
  /// <summary>
  /// Keeps a snapshot of an object's public read/write properties from Register until
  /// Unregister; Undo writes the snapshot back.
  /// </summary>
  public class UndoManager
  {
    #region Members
    private static readonly UndoManager instance = new UndoManager();

    private readonly Dictionary<object, Dictionary<PropertyInfo, object>> snapshots = new Dictionary<object, Dictionary<PropertyInfo, object>>();
    #endregion

    public static UndoManager Instance
    {
      get { return instance; }
    }

    #region Methods
    public void Register(object obj)
    {
      // Registering again replaces the snapshot with the current values. A null obj throws at
      // GetType.
      snapshots[obj] = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
        .ToDictionary(p => p, p => p.GetValue(obj, null));
    }

    public void Undo(object obj)
    {
      Dictionary<PropertyInfo, object> snapshot;
      if (obj != null && snapshots.TryGetValue(obj, out snapshot))
      {
        foreach (var entry in snapshot)
        {
          // Only the stored references are written back, so changes inside a referenced object or
          // collection stay. The snapshot is kept, so Undo can be repeated until Unregister.
          entry.Key.SetValue(obj, entry.Value, null);
        }
      }
    }

    public void Unregister(object obj)
    {
      if (obj != null)
      {
        snapshots.Remove(obj);
      }
    }
    #endregion
  }
}
