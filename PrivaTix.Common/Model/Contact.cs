/*
 * Holds one address-book entry (ID, first and last name, e-mail, image path) and writes it into
 * the owning AdressBook's XML document, saving the whole file after each change.
 * AdressBook.AddContact sets Adressbook and a fresh ID before calling Save, and
 * AdressBook.DeleteContact calls Delete. Both methods reach the document through AdressBookXml,
 * which loads the file on first use. The data setters set HasChanges only when the value differs,
 * and Save clears it. Validate and ValidateEMail report problems by throwing, never by returning
 * false.
 */
namespace PrivaTix.Common.Model
{
    using PrivaTix.Common.Exceptions;
    using PrivaTix.Mvvm.Model;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    /// <summary>
    /// Die Klasse Contact spiegelt einen Datensatz eines Ansprechpartners wieder. In diesem Fall werden nur Vorname, Nachname, EMail und Bildpfad gespeichert. 
    /// </summary>
    public class Contact : ModelBase
    {
        /// <summary>
        /// Save and Delete match the XML element's ID attribute against this value to find the
        /// stored entry.
        /// </summary>
        private int mID;
        private string mFirstName;
        private string mLastName;
        private string mEMail;
        private string mImageFilePath = string.Empty;       
        private bool mHasChanges;
        /// <summary>
        /// Owning address book; it must be set before Save or Delete, which reach its XML document
        /// and file path through it.
        /// </summary>
        private AdressBook mAdressBook;

        #region Propertys

        /// <summary>
        /// True after a data setter changed a value. The constructors assign fields directly, so a
        /// newly built contact starts false, and Save resets it.
        /// </summary>
        public bool HasChanges
        {
            get { return mHasChanges; }
            set { mHasChanges = value; }
        }

        public int ID
        {
            get
            {
                return mID;
            }
            set
            {
                // Only a real change marks the contact dirty; assigning the same ID leaves
                // HasChanges as it was.
                if (mID != value)
                {
                    mID = value;
                    HasChanges = true;
                }
            }
        }

        public string FirstName
        {
            get
            {
                // A null name is replaced by an empty string on read, so Save and ToString never
                // get null from this getter.
                if (mFirstName == null)
                {
                    mFirstName = string.Empty;
                }
                return mFirstName;
            }
            set
            {
                if (value != mFirstName)
                {
                    mFirstName = value;
                    HasChanges = true;
                }
            }
        }

        public string LastName
        {
            get
            {
                if (mLastName == null)
                {
                    mLastName = string.Empty;
                }
                return mLastName;
            }
            set
            {
                if (value != mLastName)
                {
                    mLastName = value;
                    HasChanges = true;
                }
            }
        }

        public string EMail
        {
            get
            {
                if (mEMail == null)
                {
                    mEMail = string.Empty;
                }
                return mEMail;
            }
            set
            {
                if (value != mEMail)
                {
                    mEMail = value;
                    HasChanges = true;
                }
            }
        }

        public string ImageFilePath
        {
            get
            {
                return mImageFilePath;
            }
            set
            {
                if (value != mImageFilePath)
                {
                    mImageFilePath = value;
                    HasChanges = true;
                }
                // Unlike the other setters, the change notification is raised on every assignment,
                // even when the path is unchanged.
                RaisePropertyChanged("ImageFilePath");
            }
        }

        public bool HasImage
        {
            get
            {
                // Checks the disk on every read, so the result follows the file being added or
                // removed without any setter running; an empty path counts as no image.
                if (string.IsNullOrEmpty(ImageFilePath) || !File.Exists(ImageFilePath))
                {
                    return false;
                }
                return true;
            }

        }

        public AdressBook Adressbook
        {
            get
            {
                return mAdressBook;
            }
            set
            {
                mAdressBook = value;
            }
        }

        #endregion

        #region Konstruktoren

        public Contact()
            : base()
        {
        }

        public Contact(AdressBook adressbook, string firstName,
                       string lastName, string eMail,
                       string pictureFilePath)
            : base()
        {
            // Fields are set directly, so HasChanges stays false and ID stays 0 until
            // AdressBook.AddContact assigns one.
            mAdressBook = adressbook;
            mFirstName = firstName;
            mLastName = lastName;
            mEMail = eMail;
            mImageFilePath = pictureFilePath;
        }

        public Contact(AdressBook adressbook, int id, string firstName,
                       string lastName, string eMail,
                       string pictureFilePath)
            : base()
        {
            // AdressBook.CreateContactListFromXML uses this overload when reading contacts back
            // from the file, where each entry already carries its ID.
            mID = id;
            mAdressBook = adressbook;
            mFirstName = firstName;
            mLastName = lastName;
            mEMail = eMail;
            mImageFilePath = pictureFilePath;
        }

        #endregion

        #region Publich Methoden

        /// <summary>
        /// Gibt den Kontaktnamen als string zurück.
        /// </summary>
        public override string ToString()
        {
            // Null names read as empty, so a contact with no names yields a single space.
            return FirstName + " " + LastName;
        }

        /// <summary>
        /// Löscht einen Kontakt aus der XML Datei
        /// </summary>
        public void Delete()
        {
            //Alle XML Elemente in einer Liste speichern wo die ID gleich der des Kontaktes ist.
            var contacts = from c in Adressbook.AdressBookXml.Element("AdressBook").Elements("Contact")
                           where (int)c.Attribute("ID") == this.ID
                           select c;

            //Die Kontakt aus  der XML löschen.
            foreach (XElement contact in contacts)
            {
                contact.Remove();
            }
            // The whole document is written back to DirectoryPath combined with FileName; removing
            // the element only changes the XML held in memory.
            Adressbook.AdressBookXml.Save(Path.Combine(Adressbook.DirectoryPath,Adressbook.FileName));
        }
       
        /// <summary>
        /// Prüft ob der Kontakt valide ist.
        /// </summary>
        public bool Validate()
        {
            // The checks run first name, then last name, then e-mail; the first failure throws, so
            // each call reports one problem only.
            if (string.IsNullOrEmpty(FirstName))
            {
                throw new ContactNotValidException();
            }

            if (string.IsNullOrEmpty(LastName))
            {
                throw new ContactNotValidException();
            }

            return ValidateEMail();
        }

        /// <summary>
        /// Prüft die EMail ob sie richtig geschrieben ist.
        /// </summary>
        public bool ValidateEMail()
        {
            #region RegEx

            string strRegex = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";
            #endregion Regex

            Regex re = new Regex(strRegex);

            if (!re.IsMatch(this.EMail))
            {
                throw new EMailAddressNotValidException(this.EMail);
            }

            return true;
        }

        /// <summary>
        /// Speichert oder updated einen Kontakt in das AdressBook
        /// </summary>
        public void Save()
        {
            // The query is lazy and runs again at Count and at Attributes. It matches the ID
            // attribute as text, so an attribute written as 007 would not match ID 7.
            var contact = from c in Adressbook.AdressBookXml.Root.Elements("Contact")
                          where c.Attribute("ID").Value == this.mID.ToString()
                          select c;


            // An existing element is updated in place; otherwise a new one is appended. On update
            // the ID attribute itself is never rewritten.
            if (contact.Count() != 0)
            {                
                //Update Kontakt
                foreach (XAttribute xa in contact.Attributes())
                {                   
                    // The attributes of every matching element are walked, and only these four
                    // names are overwritten; any other attributes are kept.
                    if (xa.Name == "EMail")
                    {
                        xa.SetValue(EMail);
                    }                     
                    if (xa.Name == "FirstName")
                    {
                        xa.SetValue(FirstName);
                    }
                    if (xa.Name == "LastName")
                    {
                        xa.SetValue(LastName);
                    }
                    if (xa.Name == "PictureFilePath")
                    {
                        xa.SetValue(ImageFilePath); 
                    }
                }
            }
            else
            {
                //Neuen Kontakt
                XElement ContactElement;
                // A new element gets all five attributes, which
                // AdressBook.CreateContactListFromXML reads back by name when the file is loaded.
                ContactElement = new XElement("Contact");
                ContactElement.Add(new XAttribute("PictureFilePath", ImageFilePath));
                ContactElement.Add(new XAttribute("EMail", EMail));
                ContactElement.Add(new XAttribute("LastName", LastName));
                ContactElement.Add(new XAttribute("FirstName", FirstName));
                ContactElement.Add(new XAttribute("ID", ID));
                // Root is the AdressBook element that AdressBook.CreateNewAdressBook puts in a new
                // file.
                Adressbook.AdressBookXml.Root.Add(ContactElement);
            }

            // Both branches write the full document, then clear HasChanges so the contact reads as
            // saved.
            Adressbook.AdressBookXml.Save(Path.Combine(Adressbook.DirectoryPath, Adressbook.FileName));
            HasChanges = false;
        }
        #endregion

    }
}
