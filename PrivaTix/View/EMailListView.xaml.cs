#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrivaTix.ViewModel;



#endregion

namespace PrivaTix.View
{
    /// <summary>
    /// Interaction logic for EMailListView.xaml
    /// </summary>
    public partial class EMailListView : System.Windows.Controls.UserControl
    {
        int tabCount = 0;
        public EMailListView()
        {
            InitializeComponent();
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Must be wired to a DataGrid's Loaded event; any other sender gives null here.
            var element = sender as DataGrid;
            element.Focus();

            // Starts the mail check of the received list.
            EMailListViewModel model = DataContext as EMailListViewModel;
            if (model != null)
            {
                model.OnLoadCmd.Execute(null);
            }
        }

        private void dataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            // tabCount alternates between 0 and 1, so Tab jumps to btnBackToEMailMenu only when
            // tabCount is 1; at 0 it just counts the Tab. Other keys are not counted.
            if ((e.Key == Key.Tab) && (tabCount == 1))
            {
                this.btnBackToEMailMenu.Focus();
                tabCount--;
            }
            else if (e.Key == Key.Tab)
            {
                tabCount++;
            }
            
        }
    }
}
