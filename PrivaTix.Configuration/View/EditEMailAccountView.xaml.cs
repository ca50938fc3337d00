namespace PrivaTix.Configuration.View
{
    using System.Windows;
    using System.Windows.Controls;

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

        /// <summary>
        /// A PasswordBox cannot be bound: the password of the shown account is put in by hand.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            EditEMailAccountViewModel viewModel = this.DataContext as EditEMailAccountViewModel;
            this.pbPassword.Password = (viewModel != null && viewModel.EMailAccount != null) ? viewModel.EMailAccount.Password ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// Writes the typed password into the account; an unchanged password leaves it untouched,
        /// so merely showing an account does not mark it as changed.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            EditEMailAccountViewModel viewModel = this.DataContext as EditEMailAccountViewModel;
            if (viewModel != null && viewModel.EMailAccount != null && (viewModel.EMailAccount.Password ?? string.Empty) != this.pbPassword.Password)
            {
                viewModel.EMailAccount.Password = this.pbPassword.Password;
            }
        }
    }
}
