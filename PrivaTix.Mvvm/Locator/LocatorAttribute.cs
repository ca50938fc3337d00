using System;

namespace PrivaTix.Mvvm.Locator
{
  /// <summary>
  /// Names the class that ObjectLocator creates for that name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class LocatorAttribute : Attribute
  {
    public LocatorAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }
  }
}
