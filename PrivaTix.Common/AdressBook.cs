namespace PrivaTix.Common
{
    using PrivaTix.Common.Exceptions;
    using PrivaTix.Common.Model;
    using PrivaTix.Mvvm.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// Keeps contacts in memory and mirrors them to an XML file at DirectoryPath/FileName. Both
    /// paths must be set before AdressBookXml is first read, because the file is loaded or created
    /// at that moment.
    /// </summary>
    public class AdressBook : ModelBase
    {
        #region Fields

        private List<Contact> mContacts;
        private XDocument mAdressBookXml;
        private string mDirectoryPath;
        private string mFileName;

        #endregion
        #region Propertys

        public List<Contact> Contacts
        {
            get
            {
                if (mContacts == null)
                {
                    mContacts = new List<Contact>();
                }
                return mContacts;
            }
        }

        /// <summary>
        /// The first read loads the file, or creates and saves an empty one, and on load replaces
        /// the in-memory contact list with what the file holds.
        /// </summary>
        public XDocument AdressBookXml
        {
            get
            {
                if (mAdressBookXml == null)
                {
                    LoadAdressBook();
                }
                return mAdressBookXml;
            }
        }

        public string DirectoryPath
        {
            get
            {
                return mDirectoryPath;
            }
            set
            {
                mDirectoryPath = value;
            }
        }

        public string FileName
        {
            get
            {
                return mFileName;
            }
            set
            {
                mFileName = value;
            }
        }

        #endregion

        #region Konstruktor

        public AdressBook()
            : base()
        {
            mContacts = new List<Contact>();
        }

        #endregion

        #region Publich Methoden

        public void AddContact(Contact contact)
        {
            // The file is read first, so the address check and the new ID see the stored contacts.
            if (mAdressBookXml == null)
            {
                LoadAdressBook();
            }

            // A contact whose e-mail is already in the list is rejected, so addresses stay unique
            // as long as they are added through this method.
            if (!CheckEMailAdressAlreadyExits(contact.EMail))
            {
                contact.Adressbook = this;
                // The ID is set before Save, because Save looks up the XML element by ID to choose
                // between update and insert.
                contact.ID = GetMaxContactID();
                mContacts.Add(contact);
                contact.Save();
            }
            else
            {
                throw new ContactEmailNotValidException();
            }           
        }

        public void DeleteContact(Contact contact)
        {
            // Contacts that are not in the list are ignored silently, and the XML is left
            // untouched.
            if (mContacts.Contains(contact))
            {
                mContacts.Remove(contact);
                contact.Delete();
            }
        }

        public void UpdateContact(Contact contact)
        {
            // Save only runs when the ID or the e-mail is already in the list, so a contact never
            // added through AddContact is not written here.
            if (CheckEMailAdressAlreadyExits(contact.ID, contact.EMail))
            {               
                contact.Save();
            }
        }

        #endregion

        #region Private Methoden

        /// <summary>
        /// Prüft ob die EMail oder ID bereits vergeben sind
        /// </summary>
        private bool CheckEMailAdressAlreadyExits(int ID, string eMail)
        {        
            // This is true when either the e-mail or the ID matches any contact, even two
            // different contacts.
            return mContacts.Any(c => c.EMail == eMail) || mContacts.Any(c => c.ID == ID);
        }

        /// <summary>
        /// Prüft ob die EMail bereits vergeben ist.
        /// </summary>
        public bool CheckEMailAdressAlreadyExits(string eMail)
        {
            return mContacts.Any(c => c.EMail == eMail);
        }

        /// <summary>
        /// Prüft ob ein Kontakt bereits im AdressBook ist.
        /// </summary>
        public bool CheckContactAlreadyExits(Contact contact)
        {
            return mContacts.Any(c => c.ID == contact.ID);
        }

        /// <summary>
        /// Prüft ob de Adressbook Datei schon existiert.
        /// </summary>
        private bool CheckAdressBookFileAlreadyExits()
        {
            // DirectoryPath and FileName must not be null, or Path.Combine throws.
            return File.Exists(Path.Combine(DirectoryPath, FileName));
        }

        /// <summary>
        /// Gibt die Höchste ContactID zurück.
        /// </summary>
        private int GetMaxContactID()
        {
            // An empty book starts at 1. Otherwise the next ID is the highest plus one: with IDs
            // 1, 4 and 2 the next is 5. Gaps left by deletions are not reused.
            if (Contacts.Count == 0)
            {
                return 1;
            }

            int max = Contacts.Max(c => c.ID);
            return max + 1;
        }

        #endregion

        #region Publich Methoden

        public override string ToString()
        {
            return AdressBookXml.ToString();
        }

        public string PrintAdressBook()
        {
            string text = "";

            foreach (Contact contact in Contacts)
            {
                // Each contact gives one line in the form "First Last/mail [picture path]".
                text = text + contact.FirstName + " " + contact.LastName + "/" +
                         contact.EMail + " [" + contact.ImageFilePath + "]";

                text = text + System.Environment.NewLine;
            }

            return text;
        }

        /// <summary>
        /// Hollt die AdressBook Datei von der XML Datei
        /// </summary>
        public void LoadAdressBook()
        {
            //Prüfen ob die Datei schon in dem Verzeichniss ist.
            if (CheckAdressBookFileAlreadyExits())
            {
                //AdressBookXML der Klasse mit hilfe von Linq an den ClassenFields zuweisen           
                mAdressBookXml = XDocument.Load(Path.Combine(DirectoryPath, FileName));

                //Neue Liste mit AdressData erstellen.
                CreateContactListFromXML();
            }
            else
            {
                //Wenn nicht, dann erstellen
                mAdressBookXml = CreateNewAdressBook();
            }
        }

        /// <summary>
        /// AdressBook erstellen
        /// </summary>
        /// <returns>Neue AdressBook Datei</returns>
        private XDocument CreateNewAdressBook()
        {
            //AdressBook Datei erstellen
            var adressBookXml = new XDocument(new XDeclaration("1.0", "UTF-16", "yes"),                                       
                                  new XComment("PrivaTix AdressBook"),
                                  new XElement("AdressBook"));
                                 

            //Prüfen ob das Verzeichniss vorhanden ist, falls nicht dann erstellen. 
            if (!Directory.Exists(DirectoryPath))
            {
                // The directory is created before the save, because XDocument.Save fails when the
                // target directory is missing.
                Directory.CreateDirectory(DirectoryPath);
            }

            //Dokument auf festplatte Speichern
            adressBookXml.Save(Path.Combine(DirectoryPath, FileName));

            return adressBookXml;
        }

        /// <summary>
        /// Erstellt eine neue AdressDataListe
        /// </summary>
        private void CreateContactListFromXML()
        {
            // Every Contact element must carry the ID, FirstName, LastName, EMail and
            // PictureFilePath attributes. A missing one throws a NullReferenceException, and an ID
            // that is not a number throws a FormatException.
            var contactsXml = from c in AdressBookXml.Root.Elements("Contact") select c;

            // The list is cleared first, so loading twice does not duplicate the contacts.
            Contacts.Clear();
            //Neue Contacts zur Liste der Contacts hinzufügen
            foreach(var contact in contactsXml)
                       
            Contacts.Add(new Contact(this,
                                    int.Parse(contact.Attribute("ID").Value),
                                    contact.Attribute("FirstName").Value,
                                    contact.Attribute("LastName").Value,
                                    contact.Attribute("EMail").Value,
                                    contact.Attribute("PictureFilePath").Value));
          
        }   
        /// <summary>
        /// Gibt den Kontakt für die angegebene EMail-Adresse zurück
        /// </summary>
        public Contact GetContactForEMail(string eMail)
        {
            // When there are duplicate addresses, the first match in list order is returned. Null
            // means no match.
            if (CheckEMailAdressAlreadyExits(eMail))
            {
                return Contacts.Where(c => c.EMail == eMail).First();
            }
            else
            {
                return null;
            }
        }
        #endregion


    }
}
