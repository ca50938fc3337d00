using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace PrivaTix.Mvvm.Translations
{
  /// <summary>
  /// Reads Translations.xml (as the configuration program's TranslationEditor writes it) from
  /// FilePath, the user's folder; the file shipped in ApplicationFilePath's Translations folder is
  /// copied there first when the user has none.
  /// </summary>
  public class Translator
  {
    #region Members
    private const string FileName = "Translations.xml";

    private static Dictionary<string, Translation> translations = new Dictionary<string, Translation>();

    private static string language;
    #endregion

    #region Properties
    /// <summary>
    /// The program's folder, which holds the shipped Translations\Translations.xml.
    /// </summary>
    public static string ApplicationFilePath { get; set; }

    /// <summary>
    /// The user's folder that the texts are read from.
    /// </summary>
    public static string FilePath { get; set; }

    /// <summary>
    /// The language whose text is given where the loaded language has none.
    /// </summary>
    public static string DefaultLanguage { get; set; }

    /// <summary>
    /// The text of the loaded language, else of DefaultLanguage, else the key itself.
    /// </summary>
    public string this[string key]
    {
      get
      {
        Translation translation;
        string text;
        if (translations.TryGetValue(key, out translation)
            && ((language != null && translation.Texts.TryGetValue(language, out text))
                || (DefaultLanguage != null && translation.Texts.TryGetValue(DefaultLanguage, out text))))
        {
          return text;
        }
        return key;
      }
    }
    #endregion

    #region Methods
    public static void LoadTranslations(string languageName)
    {
      language = languageName;
      string file = Path.Combine(FilePath, FileName);
      CopyShippedFile(Path.Combine(Path.Combine(ApplicationFilePath, "Translations"), FileName), file);

      var loaded = new Dictionary<string, Translation>();
      if (File.Exists(file))
      {
        foreach (var element in XDocument.Load(file).Root.Elements("Translation"))
        {
          var translation = new Translation((string)element.Attribute("Key"), (string)element.Attribute("Description"));
          foreach (var text in element.Elements())
          {
            translation.AddTranslation(text.Name.LocalName, text.Value);
          }
          // The first entry of a key counts.
          if (!loaded.ContainsKey(translation.Key))
          {
            loaded.Add(translation.Key, translation);
          }
        }
      }
      translations = loaded;
    }

    /// <summary>
    /// Copies the shipped file into the user's folder when that folder has none.
    /// </summary>
    internal static void CopyShippedFile(string shippedFile, string userFile)
    {
      if (!File.Exists(userFile) && File.Exists(shippedFile))
      {
        Directory.CreateDirectory(Path.GetDirectoryName(userFile));
        File.Copy(shippedFile, userFile);
      }
    }
    #endregion
  }
}
