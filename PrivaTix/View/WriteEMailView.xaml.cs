/*
 * WPF user control code-behind; the constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PrivaTix.View
{
    public partial class WriteEMailView : UserControl
    {
        public WriteEMailView()
        {
            InitializeComponent();
        }
    }
}
