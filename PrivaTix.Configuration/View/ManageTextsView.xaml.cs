using System.Windows.Controls;

namespace PrivaTix.Configuration.View
{
    /// <summary>
    /// Interaction logic for ManageTextsView.xaml
    /// </summary>
    public partial class ManageTextsView : UserControl
    {
        public ManageTextsView()
        {
            InitializeComponent();
        }
    }
}
