/*
 * Reads translation entries from Translations.xml in the folder set through FilePath, and writes
 * edited texts back into that same file. LoadTranslations builds a fresh list with one Translation
 * per Translation element, holding one text per child element keyed by the element's name.
 * WriteTranslations matches that list to the file by Key and changes only texts that already exist
 * there. FilePath must be set before either call, and WriteTranslations needs a list, either from
 * LoadTranslations or from the TranslationList setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using PrivaTix.Mvvm.Translations;
using NLog;

namespace PrivaTix.Configuration.Translations
{
    /// <summary>
    /// This class reads and writes translations from/to a XML file
    /// </summary>
    public class TranslationEditor
    {
        /// <summary>
        /// Replaced on each LoadTranslations call; null until that call or until the setter assigns
        /// a list.
        /// </summary>
        private List<Translation> mTranslationList;

        /// <summary>
        /// Holds only the folder; both methods append a backslash and Translations.xml to it.
        /// </summary>
        private string mFilePath;

        private Logger mLogger = null;

        /// <summary>
        /// Created on first use and then reused for the object's lifetime.
        /// </summary>
        private Logger Logger
        {
            get
            {
                if (this.mLogger == null)
                {
                    mLogger = LogManager.GetCurrentClassLogger();
                }

                return this.mLogger;
            }
        }

        /// <summary>
        /// Reads the translations from the XML file
        /// </summary>
        public void LoadTranslations()
        {
            try
            {
                // The list is replaced before the file is read, so a missing file leaves an empty
                // list, and a failure part way leaves the entries read so far.
                mTranslationList = new List<Translation>();

                if (File.Exists(mFilePath + "\\Translations.xml"))
                {
                    var doc = XDocument.Load(mFilePath + "\\Translations.xml");
                    if (doc != null)
                    {
                        // Only direct children of the root named Translation are read. Each must
                        // carry Key and Description attributes, or reading the missing attribute's
                        // Value throws, and the catch below logs and rethrows.
                        var translationRootElements = from translation in doc.Root.Elements("Translation") select translation;
                        foreach (var element in translationRootElements)
                        {
                            String key = element.Attribute("Key").Value;
                            String description = element.Attribute("Description").Value;
                            // Create a new translation entry
                            Translation translation = new Translation();
                            translation.Key = key;
                            translation.Description = description;

                            // All child element represent a translations for the specific language
                            foreach (var languageElement in element.Elements())
                            {
                                // The child's local name becomes the language; for example a child
                                // element de with content Hallo adds the text Hallo under de.
                                translation.AddTranslation(languageElement.Name.LocalName, languageElement.Value);
                            }

                            this.mTranslationList.Add(translation);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is logged with the method name as a prefix, and the exception is
                // passed on to the caller.
                Logger.Error("[LoadTranslations] "+ ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Writes the translations into the XML file.
        /// </summary>
        public void WriteTranslations()
        {
            // Nothing is written when the file does not exist; this method never creates it.
            if (File.Exists(mFilePath + "\\Translations.xml"))
            {
                var doc = XDocument.Load(mFilePath + "\\Translations.xml");

                // Get all existing translations   
                var translations = doc.Root.Elements("Translation");

                // Only entries whose Key already has a Translation element in the file are
                // written; keys that are missing from the file are not added.
                foreach (var translation in this.TranslationList)
                {
                    // Find the corresponding XML-Element
                    var root = translations.Where(e => e.Attribute("Key").Value == translation.Key).FirstOrDefault();
                    // When several elements share a Key, only the first one is updated.
                    if (root != null)

                        foreach (var translationItem in root.Elements())
                        {
                            // Languages in the file that have no text in the entry keep their old
                            // value, and texts for languages with no element in the file are not
                            // written.
                            if (translation.Texts.ContainsKey(translationItem.Name.LocalName))
                            {
                                // Write the changed value into the XML-Element
                                translationItem.Value = translation.Texts[translationItem.Name.LocalName];
                            }
                        }
                }

                // Save the XML document.
                doc.Save(mFilePath + "\\Translations.xml");
            }
        }
        /// <summary>
        /// Gets or sets a list of translations.
        /// </summary>
        public List<Translation> TranslationList
        {
            get
            {
                return this.mTranslationList;
            }
            set
            {
                // Compares references, so assigning the same list again does nothing.
                if (this.mTranslationList != value)
                {
                    this.mTranslationList = value;
                }
            }
        }

        /// <summary>
        /// Write-only; the folder can be set but not read back.
        /// </summary>
        public string FilePath
        {
            set
            {
                if (value != this.mFilePath)
                {
                    mFilePath = value;
                }
            }
        }
    }
}
