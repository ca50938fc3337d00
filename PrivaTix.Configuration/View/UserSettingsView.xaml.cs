using System.Windows.Controls;

namespace PrivaTix.Configuration.View
{
    /// <summary>
    /// Interaction logic for UserSettingsView.xaml
    /// </summary>
    public partial class UserSettingsView : UserControl
    {
        public UserSettingsView()
        {
            // Must run first; it creates the font, symbol, text and back-to-main-menu buttons.
            InitializeComponent();
        }
    }
}
