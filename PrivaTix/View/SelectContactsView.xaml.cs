/*
 * Code-behind of the select contacts view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace PrivaTix.View
{
    public partial class SelectContactsView : UserControl
    {
        public SelectContactsView()
        {
            InitializeComponent();
        }
    }
}
