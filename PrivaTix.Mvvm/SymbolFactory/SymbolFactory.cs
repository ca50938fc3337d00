using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using PrivaTix.Mvvm.Translations;

namespace PrivaTix.Mvvm.SymbolFactory
{
  /// <summary>
  /// Reads Symbols.xml (as the configuration program's SymbolsEditor writes it) from FilePath,
  /// the user's folder; the file shipped in ApplicationFilePath's Symbols folder is copied there
  /// first when the user has none. A relative picture path is taken from ApplicationFilePath.
  /// </summary>
  public class SymbolFactory
  {
    #region Members
    private const string FileName = "Symbols.xml";

    private static Dictionary<string, string> images = new Dictionary<string, string>();
    #endregion

    #region Properties
    /// <summary>
    /// The program's folder, which holds the shipped Symbols\Symbols.xml and its pictures.
    /// </summary>
    public static string ApplicationFilePath { get; set; }

    /// <summary>
    /// The user's folder that the symbols are read from.
    /// </summary>
    public static string FilePath { get; set; }

    /// <summary>
    /// The full path of the symbol's picture, or null for an unknown key.
    /// </summary>
    public string this[string key]
    {
      get
      {
        string path;
        return images.TryGetValue(key, out path) ? path : null;
      }
    }
    #endregion

    #region Methods
    public static void LoadImages()
    {
      string file = Path.Combine(FilePath, FileName);
      Translator.CopyShippedFile(Path.Combine(Path.Combine(ApplicationFilePath, "Symbols"), FileName), file);

      var loaded = new Dictionary<string, string>();
      if (File.Exists(file))
      {
        foreach (var element in XDocument.Load(file).Root.Elements("Symbol"))
        {
          loaded[(string)element.Attribute("Key")] = Path.Combine(ApplicationFilePath, (string)element.Attribute("Value"));
        }
      }
      images = loaded;
    }
    #endregion
  }
}
