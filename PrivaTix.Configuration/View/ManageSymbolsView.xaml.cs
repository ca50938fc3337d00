using System.Windows.Controls;

namespace PrivaTix.Configuration.View
{
    /// <summary>
    /// Interaction logic for ManageSymbolsView.xaml
    /// </summary>
    public partial class ManageSymbolsView : UserControl
    {
        public ManageSymbolsView()
        {
            InitializeComponent();
        }
    }
}
