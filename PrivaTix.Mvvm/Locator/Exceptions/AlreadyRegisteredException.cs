/*
 * Exception type in the locator namespace that adds no members: its four constructors pass the
 * message, inner exception or serialization data straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace PrivaTix.Mvvm.Locator.Exceptions
{
  public class AlreadyRegisteredException : Exception
  {
    public AlreadyRegisteredException()
    {
    }

    public AlreadyRegisteredException(string message)
      : base(message)
    {        
    }

    public AlreadyRegisteredException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    protected AlreadyRegisteredException(SerializationInfo serializationInfo, StreamingContext context)
      : base(serializationInfo, context)
    {
    }            
  }
}
