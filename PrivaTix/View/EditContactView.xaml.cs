/*
 * Code-behind for a user control that only loads its XAML-defined content and adds no behaviour of
 * its own.
 */
#region Using Directives

using System.Windows.Controls;

#endregion

namespace PrivaTix.View
{
    /// <summary>
    /// Interaction logic for EditContactView.xaml
    /// </summary>
    public partial class EditContactView : UserControl
    {
        public EditContactView()
        {
            InitializeComponent();
        }
    }
}
