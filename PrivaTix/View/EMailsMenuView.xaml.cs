/*
 * Code-behind of the e-mails menu view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PrivaTix.View
{
    public partial class EMailsMenuView : UserControl
    {
        public EMailsMenuView()
        {
            InitializeComponent();
        }
    }
}
