/*
 * Exercises the framework's static services one at a time: messenger routing by token and payload
 * type, name-based object location, snapshot undo, translation loading with language fallback, and
 * relay commands that log failures instead of throwing. Each test calls a singleton or static
 * entry point directly and checks only the visible outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using NLog.Targets;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Locator.Exceptions;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.Translations;
using PrivaTix.Mvvm.Undo;
using PrivaTix.Mvvm.ViewModel;
using Xunit;

// The framework keeps its state in statics (Messenger, Translator, ObjectLocator), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrivaTix.Tests
{
  /// <summary>
  /// The locator test expects every lookup of this name to return the same instance.
  /// </summary>
  [Locator("MvvmTests.Single")]
  public class SingleLocated { }

  /// <summary>
  /// This class shares its name with the next one, so looking up that name must fail.
  /// </summary>
  [Locator("MvvmTests.Twice")]
  public class TwiceLocatedA { }

  [Locator("MvvmTests.Twice")]
  public class TwiceLocatedB { }

  /// <summary>
  /// Holds the plain properties whose values the undo test changes and then expects restored.
  /// </summary>
  public class UndoSample
  {
    public string Name { get; set; }
    public int Count { get; set; }
  }

  public class MvvmTests
  {
    [Fact]
    public void MessengerDeliversOnlyToSameTokenAndType()
    {
      var strings = new List<string>();
      int plain = 0;
      var recipient = new object();
      // The typed handler and the parameterless handler share one recipient and token, so only the
      // payload type tells them apart.
      Messenger.Instance.Register<string>(recipient, "MvvmTests.Token", s => strings.Add(s));
      Messenger.Instance.Register(recipient, "MvvmTests.Token", () => plain++);

      // Of the four sends, only this one matches the string handler; the next differs by token,
      // then by type, and the last, token-only send reaches just the parameterless handler.
      Messenger.Instance.Send<string>("hello", "MvvmTests.Token");
      Messenger.Instance.Send<string>("other", "MvvmTests.OtherToken");
      Messenger.Instance.Send<int>(5, "MvvmTests.Token");
      Messenger.Instance.Send("MvvmTests.Token");

      Assert.Equal(new[] { "hello" }, strings);
      // A count of one shows that typed sends on the same token do not trigger the parameterless
      // handler.
      Assert.Equal(1, plain);
    }

    [Fact]
    public void ObjectLocatorGivesOneInstancePerNameAndRefusesADoubleName()
    {
      var first = ObjectLocator.Current["MvvmTests.Single"];
      Assert.IsType<SingleLocated>(first);
      Assert.Same(first, ObjectLocator.Current["MvvmTests.Single"]);
      // A name claimed by two classes throws rather than resolving to either one.
      Assert.Throws<AlreadyRegisteredException>(() => ObjectLocator.Current["MvvmTests.Twice"]);
    }

    [Fact]
    public void UndoRestoresWhatRegisterSaw()
    {
      var sample = new UndoSample { Name = "before", Count = 1 };
      // Register records the current property values, and Undo writes them back over later
      // changes.
      UndoManager.Instance.Register(sample);
      sample.Name = "after";
      sample.Count = 2;
      UndoManager.Instance.Undo(sample);
      Assert.Equal("before", sample.Name);
      Assert.Equal(1, sample.Count);

      // Once unregistered, Undo leaves the object as it is.
      UndoManager.Instance.Unregister(sample);
      sample.Name = "changed";
      UndoManager.Instance.Undo(sample);
      Assert.Equal("changed", sample.Name);
    }

    [Fact]
    public void TranslatorCopiesTheShippedFileAndFallsBackToTheDefaultLanguage()
    {
      string program = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      string user = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(Path.Combine(program, "Translations"));
      // Key A has German and English text, while key B has only English, which sets up the
      // fallback case.
      File.WriteAllText(Path.Combine(program, "Translations", "Translations.xml"),
        "<Translations><Translation Key=\"A\" Description=\"\"><de>Hallo</de><en>Hello</en></Translation>"
        + "<Translation Key=\"B\" Description=\"\"><en>Only English</en></Translation></Translations>");

      // The shipped file is read from the Translations folder under this path, and the test
      // expects a copy directly under FilePath.
      Translator.ApplicationFilePath = program;
      Translator.FilePath = user;
      Translator.DefaultLanguage = "en";
      Translator.LoadTranslations("de");

      Assert.True(File.Exists(Path.Combine(user, "Translations.xml")));
      var viewModel = new ViewModelBase();
      Assert.Equal("Hallo", viewModel.Translations["A"]);
      // B has no German entry, so the lookup uses the DefaultLanguage text.
      Assert.Equal("Only English", viewModel.Translations["B"]);
    }

    [Fact]
    public void RelayCommandsLogAFailingActionAndDisableOnAThrowingPredicate()
    {
      // The layout keeps only the message, so each log entry equals the exception text that
      // Assert.Contains compares.
      var target = new MemoryTarget { Layout = "${message}" };
      LogManager.Setup().LoadConfiguration(builder => builder.ForLogger().WriteTo(target));
      try
      {
        // Execute must swallow and log the exception; if it escaped, the test would fail here.
        new RelayCommand(() => { throw new InvalidOperationException("plain failed"); }).Execute(null);
        new RelayCommand<string>(s => { throw new InvalidOperationException("typed failed"); }).Execute("x");
        Assert.Contains("plain failed", target.Logs);
        Assert.Contains("typed failed", target.Logs);

        // A predicate that throws counts as not executable.
        Assert.False(new RelayCommand(() => { }, () => { throw new InvalidOperationException(); }).CanExecute(null));
        Assert.False(new RelayCommand<string>(s => { }, s => { throw new InvalidOperationException(); }).CanExecute("x"));
        Assert.True(new RelayCommand(() => { }, () => true).CanExecute(null));
      }
      finally
      {
        // Clearing the configuration stops later tests from logging into this memory target.
        LogManager.Configuration = null;
      }
    }
  }
}
