/*
 * Code-behind for a view whose web browser lets only the first navigation load inside the control
 * and hands later http, https or mailto links to Process.Start. On load it runs the view model's
 * load command when the DataContext is a ReadEMailViewModel, and its closing handler cancels every
 * closure it receives.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using PrivaTix.ViewModel;

#endregion

namespace PrivaTix.View
{
    /// <summary>
    /// Interaction logic for ReadEmailView.xaml
    /// </summary>
    public partial class ReadEMailView : UserControl
    {
        /// <summary>
        /// Stays at zero until the first navigation, which is the only one allowed to load inside
        /// the control.
        /// </summary>
        private int navigationCount = 0;
        public ReadEMailView()
        {
            InitializeComponent();

        }

        private void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Every later navigation is cancelled in the control, and links with other schemes or
            // no URI are simply dropped.
            if (navigationCount > 0)
            {
                e.Cancel = true;
                if (e.Uri != null && (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps || e.Uri.Scheme == Uri.UriSchemeMailto))
                {
                    System.Diagnostics.Process.Start(e.Uri.ToString());
                }
            }

            // Counts every navigation, so resetting navigationCount would let the next link load
            // inside the control.
            navigationCount++;
        }

    
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            ReadEMailViewModel model = DataContext as ReadEMailViewModel;
            if (model != null)
            {
                model.OnLoadCmd.Execute(null);
            }
        }

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true; // THIS CODE WILL CANCEL ANY CLOSURE
        }

    }
}
