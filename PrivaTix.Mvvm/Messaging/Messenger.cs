using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaTix.Mvvm.Messaging
{
  /// <summary>
  /// Delivers a message to every action registered for its token and payload type.
  /// </summary>
  public class Messenger
  {
    #region Members
    private static readonly Messenger instance = new Messenger();

    private readonly List<Registration> registrations = new List<Registration>();

    private class Registration
    {
      public string Token;
      public Type PayloadType;
      public Delegate Action;
    }
    #endregion

    #region Properties
    public static Messenger Instance
    {
      get { return instance; }
    }
    #endregion

    #region Methods
    public void Register(object recipient, string token, Action action)
    {
      Add(token, null, action);
    }

    public void Register<T>(object recipient, string token, Action<T> action)
    {
      Add(token, typeof(T), action);
    }

    public void Send(string token)
    {
      foreach (var registration in Find(token, null))
      {
        ((Action)registration.Action)();
      }
    }

    public void Send<T>(T message, string token)
    {
      foreach (var registration in Find(token, typeof(T)))
      {
        ((Action<T>)registration.Action)(message);
      }
    }

    /// <summary>
    /// Nothing unregisters: a registration, and the recipient its action refers to, stay for the
    /// program's run.
    /// </summary>
    private void Add(string token, Type payloadType, Delegate action)
    {
      lock (registrations)
      {
        registrations.Add(new Registration { Token = token, PayloadType = payloadType, Action = action });
      }
    }

    /// <summary>
    /// A copy, so an action may register or send while the list is walked.
    /// </summary>
    private List<Registration> Find(string token, Type payloadType)
    {
      lock (registrations)
      {
        return registrations.Where(r => r.Token == token && r.PayloadType == payloadType).ToList();
      }
    }
    #endregion
  }
}
