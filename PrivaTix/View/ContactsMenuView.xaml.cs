/*
 * Code-behind of the contacts menu view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PrivaTix.View
{
    public partial class ContactsMenuView : UserControl
    {
        public ContactsMenuView()
        {
            InitializeComponent();
        }
    }
}
