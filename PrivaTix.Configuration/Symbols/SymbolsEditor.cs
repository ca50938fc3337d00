/*
 * Reads and writes a list of symbol entries, each a key paired with an image file path, kept as
 * Symbol elements with Key and Value attributes in a Symbols.xml file inside the directory given
 * by FilePath. FilePath has to be set before LoadSymbols or WriteSymbols is called. LoadSymbols
 * rebuilds SymbolList from the file, and WriteSymbols copies edited image paths from SymbolList
 * back into the matching elements of that same file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace PrivaTix.Configuration.Symbols
{
    public class SymbolsEditor
    {
        private List<SymbolListItem> mSymbolList;
        private string mFilePath;
        private NLog.Logger mLogger;

        private NLog.Logger Logger
        {
            get
            {
                if (mLogger == null)
                    mLogger = NLog.LogManager.GetCurrentClassLogger();
                return mLogger;
            }
        }

        public List<SymbolListItem> SymbolList 
        { 
            get
            {
                return mSymbolList;
            }
            set
            {
                if (mSymbolList != value)
                    mSymbolList = value;
            }
        }

        public string FilePath 
        { 
            set
            {
                if (value != mFilePath)
                    mFilePath = value;
            }
        }

        public void LoadSymbols()
        {
            try
            {
                // The list is replaced before the existence check, so a missing file leaves an
                // empty list rather than the previous entries.
                mSymbolList = new List<SymbolListItem>();

                if (File.Exists(mFilePath + @"\Symbols.xml"))
                {
                    XDocument mainDoc = XDocument.Load(mFilePath + @"\Symbols.xml");
                    if (mainDoc != null)
                    {
                        var symbolElements = from c in mainDoc.Root.Elements("Symbol")
                                             select c;
                        foreach (var sym in symbolElements)
                        {
                            SymbolListItem symbolItem = new SymbolListItem();
                            // A Symbol element lacking a Key or Value attribute makes Attribute
                            // return null, so reading Value throws; the exception is logged and
                            // rethrown.
                            symbolItem.Key = sym.Attribute("Key").Value;
                            symbolItem.ImageFilePath = sym.Attribute("Value").Value;
                            mSymbolList.Add(symbolItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[LoadSymbols] " + ex.Message);
                throw ex;
            }
        }
    

        public void WriteSymbols()
        {
            // If the file is missing, nothing is created or saved.
            if(File.Exists(mFilePath + @"\Symbols.xml"))
            {
                XDocument mainDoc = XDocument.Load(mFilePath + @"\Symbols.xml");
                var symbolElements = mainDoc.Root.Elements("Symbol");
                foreach (var si in SymbolList)
                {
                    // Only existing elements are updated: an item whose key has no element is not
                    // added, and when keys repeat only the first matching element changes.
                    XElement element = (from e in symbolElements where e.Attribute("Key").Value == si.Key select e).FirstOrDefault();
                    if (element != null)
                    {
                        element.Attribute("Value").Value = si.ImageFilePath;
                    }
                }
                mainDoc.Save(mFilePath + @"\Symbols.xml");
            }
        }
    }
}
