namespace PrivaTix.Configuration.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;

    using PrivaTix.Configuration.ViewModel;
    
    /// <summary>
    /// Interaction logic for EditEMailAccountView.xaml
    /// </summary>
    public partial class EditEMailAccountView : UserControl
    {
        /// <summary>
        /// Builds the control from EditEMailAccountView.xaml, creating btnSaveEMailAccount and
        /// btnCloseView; they are null until this runs.
        /// </summary>
        public EditEMailAccountView()
        {
            // Must stay first, before any code touches the named buttons.
            InitializeComponent();
        }
    }
}
