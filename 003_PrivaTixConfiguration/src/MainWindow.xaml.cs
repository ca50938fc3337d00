namespace PrivaTix.Configuration
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Loads MainWindow.xaml, including the empty Grid and the LayoutRoot name.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
