/*
 * Maps a name to one lazily created object. The indexer looks the name up in a cache while holding
 * a lock. On a miss it scans the types of every loaded assembly for a LocatorAttribute carrying
 * exactly that name, then creates the type with Activator and caches the result. A name that no
 * type carries is never cached, so every later request for it scans all assemblies again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using PrivaTix.Mvvm.Locator.Exceptions;

namespace PrivaTix.Mvvm.Locator
{
  /// <summary>
  /// Gives the one instance of the class that carries [Locator(name)], created on the first
  /// request of that name.
  /// </summary>
  public class ObjectLocator
  {
    #region Members
    private static readonly ObjectLocator current = new ObjectLocator();

    private readonly Dictionary<string, object> instances = new Dictionary<string, object>();
    #endregion

    #region Properties
    public static ObjectLocator Current
    {
      get { return current; }
    }

    /// <summary>
    /// Null when no loaded class carries the name.
    /// </summary>
    public object this[string name]
    {
      get
      {
        lock (instances)
        {
          object instance;
          if (!instances.TryGetValue(name, out instance))
          {
            Type type = FindType(name);
            if (type == null)
            {
              return null;
            }
            // The type needs a public parameterless constructor. That constructor runs while the
            // lock is held, so other threads asking for any name wait until it finishes.
            instance = Activator.CreateInstance(type);
            instances[name] = instance;
          }
          return instance;
        }
      }
    }
    #endregion

    #region Methods
    private static Type FindType(string name)
    {
      var types = AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(LoadableTypes)
        .Where(t => t.GetCustomAttributes(typeof(LocatorAttribute), false).Cast<LocatorAttribute>().Any(a => a.Name == name))
        .ToList();

      // The exception leaves the indexer and nothing is cached, so every request for a name
      // carried twice throws.
      if (types.Count > 1)
      {
        throw new AlreadyRegisteredException("The name '" + name + "' is carried by " + string.Join(", ", types.Select(t => t.FullName)));
      }

      return types.FirstOrDefault();
    }

    private static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
      try
      {
        return assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException ex)
      {
        // An assembly that fails to load some types still yields the ones that did load; the
        // failed entries are null and are dropped.
        return ex.Types.Where(t => t != null);
      }
    }
    #endregion
  }
}
