/*
 * Checks that the translation and symbol editors write changes back to their XML files. Each test
 * seeds a file in a new temporary folder, loads it, changes one entry, writes, loads again and
 * compares what came back.
 */
using System.IO;
using System.Linq;
using PrivaTix.Configuration.Symbols;
using PrivaTix.Configuration.Translations;
using Xunit;

namespace PrivaTix.Configuration.Tests
{
  /// <summary>
  /// The editors of the texts and symbols: what is written is read back. (MainWindowModel reads
  /// Assembly.GetEntryAssembly(), which is null under the test host, so the start is not run here.)
  /// </summary>
  public class EditorTests
  {
    /// <summary>
    /// Each call makes a folder with a random name under the temp path, so every test reads and
    /// writes only its own file.
    /// </summary>
    private static string NewFolder()
    {
      string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(folder);
      return folder;
    }

    [Fact]
    public void TranslationEditorWritesChangedTextsButNoLanguageTheFileLacks()
    {
      string folder = NewFolder();
      File.WriteAllText(Path.Combine(folder, "Translations.xml"),
        "<Translations><Translation Key=\"A\" Description=\"d\"><de>Hallo</de><en>Hello</en></Translation></Translations>");
      var editor = new TranslationEditor { FilePath = folder };
      editor.LoadTranslations();
      editor.TranslationList[0].Texts["en"] = "Hi";
      editor.TranslationList[0].AddTranslation("fr", "Salut");
      editor.WriteTranslations();

      // Reloading the same editor must replace the list rather than append to it, or the Single
      // call below would fail.
      editor.LoadTranslations();
      var texts = editor.TranslationList.Single().Texts;
      Assert.Equal("Hallo", texts["de"]);
      Assert.Equal("Hi", texts["en"]);
      Assert.False(texts.ContainsKey("fr"));
    }

    [Fact]
    public void SymbolsEditorWritesChangedPaths()
    {
      string folder = NewFolder();
      File.WriteAllText(Path.Combine(folder, "Symbols.xml"),
        "<Symbols><Symbol Key=\"A\" Value=\"Symbols\\a.png\" /><Symbol Key=\"B\" Value=\"Symbols\\b.png\" /></Symbols>");
      // The editor gets only the folder; the test expects it to find Symbols.xml there by itself.
      var editor = new SymbolsEditor { FilePath = folder };
      editor.LoadSymbols();
      // Only B is changed, so A's relative path must come back exactly as it was seeded.
      editor.SymbolList.First(s => s.Key == "B").ImageFilePath = @"C:\Pictures\b.png";
      editor.WriteSymbols();

      editor.LoadSymbols();
      Assert.Equal(@"Symbols\a.png", editor.SymbolList.First(s => s.Key == "A").ImageFilePath);
      Assert.Equal(@"C:\Pictures\b.png", editor.SymbolList.First(s => s.Key == "B").ImageFilePath);
    }
  }
}
