using System.Windows.Controls;

namespace PrivaTix.Configuration.View
{
    /// <summary>
    /// Interaction logic for MainMenuView.xaml
    /// </summary>
    public partial class MainMenuView : UserControl
    {
        public MainMenuView()
        {
            // Must run first; it creates the buttons for accounts, general settings and closing
            // the program.
            InitializeComponent();
        }
    }
}
