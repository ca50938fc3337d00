/*
 * WPF user control code-behind whose constructor only builds the visual tree declared in its XAML
 * markup.
 */
using System.Windows.Controls;

namespace PrivaTix.Configuration.View
{
    /// <summary>
    /// Interaction logic for ManageEMailAccountsView.xaml
    /// </summary>
    public partial class ManageEMailAccountsView : UserControl
    {
        public ManageEMailAccountsView()
        {
            InitializeComponent();
        }
    }
}
