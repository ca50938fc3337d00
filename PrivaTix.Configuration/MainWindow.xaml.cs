namespace PrivaTix.Configuration
{
    using System.Windows;

    using PrivaTix.Configuration.ViewModel;
    using PrivaTix.Mvvm.Locator;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Loads MainWindow.xaml and joins it to the located MainWindowModel, whose constructor
        /// loads the settings, symbols and texts.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = ObjectLocator.Current[ViewModelNames.MainWindowName];
        }

        /// <summary>
        /// Shows the main menu once the window has loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.OnLoaded;
            ((MainWindowModel)this.DataContext).InitViewModelCommand.Execute(null);
        }
    }
}
