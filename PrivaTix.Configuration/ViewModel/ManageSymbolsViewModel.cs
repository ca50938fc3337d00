/*
 * Backs the symbol management page. Symbols are read and written by a SymbolsEditor pointed at the
 * user's symbols path, held as SymbolListItem objects in an observable collection, and shown
 * through a CollectionViewSource sorted by Key. The list stays empty until the cmdLoadSymbols
 * message runs LoadSymbols, which replaces the collection and clears the selection. The user picks
 * a symbol, gives it an image file, and saves; saving copies the collection into the editor and
 * writes it before sending the messages that return to the user settings menu. Going back without
 * saving sends only those messages.
 */
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Data;
using PrivaTix.Common.Helper;
using PrivaTix.Mvvm.Commanding;
using PrivaTix.Mvvm.Locator;
using PrivaTix.Mvvm.Messaging;
using PrivaTix.Mvvm.ViewModel;
using PrivaTix.Configuration.Symbols;
using Microsoft.Win32;

namespace PrivaTix.Configuration.ViewModel
{
    [Locator("ManageSymbolsView")]
    public class ManageSymbolsViewModel : ViewModelBase
    {
        public ManageSymbolsViewModel()
        {
            // The path is set once here, and every later load and write uses it.
            this.mSymbolsEdit = new SymbolsEditor();
            this.mSymbolsEdit.FilePath = UserDataStorageHelper.GetSymbolsPath();

            mSymbolList = new ObservableCollection<SymbolListItem>();
            // Replaces the instance made by the field initializer.
            mSymbols = new CollectionViewSource();

            Messenger.Instance.Register(this, "cmdLoadSymbols", () => this.LoadSymbols());
           
        }

         #region Fields

        private CollectionViewSource mSymbols = new CollectionViewSource();

        private RelayCommand cmdSave;

        private RelayCommand cmdBackToUserSettingsMenu;

        private RelayCommand cmdSelectImage;

        private RelayCommand<SymbolListItem> cmdSymbolSelected;

        private SymbolsEditor mSymbolsEdit;

        private SymbolListItem mCurrentSelectedSymbol;

        private ObservableCollection<SymbolListItem> mSymbolList;

        #endregion // Fields

        #region properties

        public CollectionViewSource SymbolItems
        {
            get
            {
                // Each read points the view source at the current collection, so after LoadSymbols
                // swaps the collection, raising SymbolItems is enough to show the new items.
                this.mSymbols.Source = this.SymbolList;
                // The sort list is cleared first so that repeated reads do not stack duplicate
                // sort descriptions.
                this.mSymbols.SortDescriptions.Clear();
                this.mSymbols.SortDescriptions.Add(new System.ComponentModel.SortDescription("Key", System.ComponentModel.ListSortDirection.Ascending));
                return this.mSymbols;
            }
        }

        public ObservableCollection<SymbolListItem> SymbolList
        {
            get
            {
                if (this.mSymbolList == null)
                {
                    this.mSymbolList = new ObservableCollection<SymbolListItem>();
                }

                return mSymbolList;
            }
        }

        public SymbolListItem CurrentSelectedSymbol
        {
            get 
            {
                // With nothing selected, the first item of the unsorted collection becomes the
                // selection, which may not be the first row shown after sorting by Key. This
                // default raises no change notice.
                if (this.mSymbolList.Count > 0 && this.mCurrentSelectedSymbol == null)
                {
                    this.mCurrentSelectedSymbol = this.mSymbolList[0];
                }

                return this.mCurrentSelectedSymbol; 
            }
            set
            {
                if (this.mCurrentSelectedSymbol != value)
                {
                    this.mCurrentSelectedSymbol = value;
                    this.RaisePropertyChanged("CurrentSelectedSymbol");
                }
            }
        }

        public ICommand SymbolSelectedCommand
        {
            get
            {
                if (cmdSymbolSelected == null)
                {
                    // A null parameter clears the selection, and the getter then falls back to the
                    // first item.
                    cmdSymbolSelected = new RelayCommand<SymbolListItem>((SymbolListItem parameter) => 
                    { 
                        this.CurrentSelectedSymbol = parameter; 
                    });
                }

                return cmdSymbolSelected;
            }
        }

        public ICommand SelectImageCommand
        {
            get
            {
                if (cmdSelectImage == null)
                {
                    cmdSelectImage = new RelayCommand(() => this.SelectImage());
                }

                return cmdSelectImage;
            }
        }

        /// <summary>
        /// Opens a file dialog and lets the user select an image for the current symbol.
        /// </summary>
        public void SelectImage()
        {
            // The getter returns null only for an empty list, so nothing happens when there are no
            // symbols.
            if (this.CurrentSelectedSymbol != null)
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Title = Translations["PrivaTix.Config.ManageSymbolsView.DialogChooseSymbol.Title"];
                dialog.Filter = Translations["PrivaTix.Config.ManageSymbolsView.DialogChooseSymbol.Filter"];

                bool? result = dialog.ShowDialog();

                // GetValueOrDefault treats a null result as false, so only a confirmed dialog that
                // returns a file name changes the symbol.
                if (result.GetValueOrDefault() == true && string.IsNullOrEmpty(dialog.FileName) == false)
                {
                    this.CurrentSelectedSymbol.ImageFilePath = dialog.FileName;
                    // SymbolItems is raised so that bindings re-read the sorted view and show the
                    // new image path.
                    this.RaisePropertyChanged("SymbolItems");
                }
            }
        }

        public ICommand SaveSymbolsCommand
        {
            get
            {
                if (this.cmdSave == null)
                {
                    this.cmdSave = new RelayCommand(() => SaveSymbols());
                }

                return this.cmdSave;
            }
        }

        /// <summary>
        /// Saves all changes to the symbols
        /// </summary>
        private void SaveSymbols()
        {
            // save values from UT-Listview
            this.mSymbolsEdit.SymbolList = this.SymbolList.ToList<SymbolListItem>();
            // The editor writes the new list assigned just before; the item objects in it are the
            // same ones the view shows.
            this.mSymbolsEdit.WriteSymbols();

            // Zurück zum Menu der UserSettings
            Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
            Messenger.Instance.Send("cmdSetHeaderUserSettings");
        }

        public ICommand ShowUserSettingsMenuCommand
        {
            get
            {
                if (this.cmdBackToUserSettingsMenu == null)
                {
                    this.cmdBackToUserSettingsMenu = new RelayCommand(() => ShowUserSettingsMenu());
                }

                return this.cmdBackToUserSettingsMenu;
            }
        }

        /// <summary>
        /// Zeigt das Menu der UserSettings
        /// </summary>
        private void ShowUserSettingsMenu()
        {
            // Zurück zum Menu der UserSettings
            Messenger.Instance.Send<string>("UserSettingsView", "cmdSetCurrentContentByName");
            // Leaves without saving or asking. Edited items keep their changes until the next
            // LoadSymbols replaces them.
            Messenger.Instance.Send("cmdSetHeaderUserSettings");
        }


        private void LoadSymbols()
        {
            this.mSymbolsEdit.LoadSymbols();
            // The old collection is cleared and then replaced with a new one; only the SymbolItems
            // getter picks up the new instance. The selection of the old items is dropped.
            this.mSymbolList.Clear();
            this.mSymbolList = new ObservableCollection<SymbolListItem>(this.mSymbolsEdit.SymbolList);
            // Setting null lets the getter pick the first loaded item on its next read.
            this.CurrentSelectedSymbol = null;

            // Makes bindings read SymbolItems again, which attaches the view to the new
            // collection.
            this.RaisePropertyChanged("SymbolItems");
        }

        #endregion
    }
}
