/*
 * Code-behind of the main menu view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PrivaTix.View
{
    public partial class MainMenuView : UserControl
    {
        public MainMenuView()
        {
            InitializeComponent();
        }
    }
}
