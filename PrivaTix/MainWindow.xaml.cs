/*
 * Binds the main window to the object the locator gives for "MainWindow" and runs that object's
 * init command once the window has loaded.
 */
using System.Windows;
using PrivaTix.Mvvm.Locator;
using PrivaTix.ViewModel;

namespace PrivaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            MainWindowModel model = (MainWindowModel)ObjectLocator.Current["MainWindow"];
            DataContext = model;
            Loaded += (sender, e) => model.InitViewModelCommand.Execute(null);
        }
    }
}
